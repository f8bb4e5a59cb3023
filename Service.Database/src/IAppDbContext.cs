/*
 * Gives access to the shared SqlSugar client that AppDbContext provides after its startup
 * migration.
 */
using SqlSugar;

namespace Service.Database
{
    public interface IAppDbContext
    {
        SqlSugarScope Db { get; }
    }
}
