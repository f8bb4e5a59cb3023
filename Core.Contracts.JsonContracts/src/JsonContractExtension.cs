/*
 * Converts a PointJ into a Point by copying its x and y.
 */
using Core.Contracts;
using NamePipe.Core.IPC;
using System.Windows;

namespace Core.Contracts.JsonContracts
{
    public static class JsonContractExtension
    {
        public static Point ToPoint(this PointJ self) => new Point(self.x, self.y);
    }
}
