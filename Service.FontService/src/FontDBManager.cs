/*
 * Keeps the font table in the project database and an in-memory copy of its rows. GetAllData fills
 * the copy lazily, and each successful write (bulk replace, update, custom insert, delete) calls
 * it with a refresh, so a caller holding a previously returned list sees new rows only after
 * asking again. The bulk replace runs delete-then-insert in one transaction, so a failure leaves
 * the previous rows in place.
 */
using Service.Database;
using Service.Database.Entity;
using Service.FontService.Entity;
using System.Diagnostics;
using System.Linq;

namespace Service.FontService
{
    /// <summary>
    /// Font databse manager.
    /// </summary>
    public class FontDBManager
    {
        private SqlSugar.SqlSugarScope Db;

        /// <summary>
        /// Cached rows; starts empty and is replaced as a whole, not mutated, on each reload.
        /// </summary>
        private List<FontModel> fonts = [];
        /// <inheritdoc/>
        public FontDBManager(IProjectDbClient projectDb)
        {
            Db = projectDb.Client;
        }

        internal List<FontModel> GetAllData(bool isrefresh=false)
        {
            // An empty table gives an empty cache, so while the table has no rows every call goes
            // back to the database.
            if (fonts.Any() && !isrefresh)
            {
                return fonts;
            }
            
            fonts = Db.Queryable<FontModel>().ToList();

            return fonts;
        }

        internal int InsertServiceData(PData data)
        {
            if (data == null || data.fonts == null)
            {
                return 0;
            }

            // Each font expands to one row per entry in its type list, so two fonts with three and
            // two types give five rows; state starts at 0 and no local file path is recorded.
            var serviceFonts = data.fonts.SelectMany(f =>
                f.type.Select(t => new FontModel
                {
                    name = f.name,
                    type = t.type,
                    size = t.size,
                    download_url = t.download_url,
                    description = t.description,
                    state = 0,
                    thumbnail_download_url = t.thumbnail_download_url,
                    thumbnail_hover_download_url = t.thumbnail_hover_download_url,
                    thumbnail_check_download_url = t.thumbnail_check_download_url,
                    local_file_path = string.Empty
                })).ToList();

            try
            {
                Db.Ado.BeginTran();

                // Clears every row in the table before the insert, so afterwards the table holds
                // only the downloaded set.
                Db.Deleteable<FontModel>()
                  .Where(it => true)
                  .ExecuteCommand();

                int insertedRows = 0;

                if (serviceFonts.Count > 0)
                {
                    insertedRows = Db.Insertable(serviceFonts)
                                     .IgnoreColumns(p => p.id)
                                     .ExecuteCommand();
                }

                Db.Ado.CommitTran();
                // The reload happens only after commit, so the cache never reflects rows that were
                // rolled back.
                GetAllData(true);
                return insertedRows;
            }
            catch (Exception ex)
            {
                // On error the transaction is undone and 0 is returned; the cache is left as it
                // was.
                Db.Ado.RollbackTran();
                Trace.TraceError("Insert Font Data Error: " + ex);
                return 0;
            }
        }

        internal int UpdateData(FontModel font)
        {
            // Rows are matched on id alone and the model's other columns are written over them.
            int updated = Db.Updateable(font)
                            .WhereColumns(it => new { it.id })
                            .ExecuteCommand();
            if (updated>0)
            {
                GetAllData(true);
            }
            return updated;
        }

        internal FontModel InsertCustomData(FontModel font)
        {
            // The id is left for the database to assign; the returned entity is the one the caller
            // should keep.
            var insert = Db.Insertable(font).IgnoreColumns(p => p.id).ExecuteReturnEntity();
            if (insert != null)
            {
                GetAllData(true);
            }
            return insert;
        }

        internal int DeleteData(int id)
        {
            // Removes by primary key; 0 means no row had that id, and then the cache is not
            // reloaded.
            var delete = Db.Deleteable<FontModel>().In(id).ExecuteCommand();
            if (delete>0)
            {
               GetAllData(true);
            }
            return delete;
        }
    }
}
