/*
 * Reads an exception's HResult by reflection, keeps its low 16 bits and maps 5664 to 112.
 */
namespace Utilities.Exceptions
{
    using System;
    using System.Linq;

    public static class ExceptionTool
    {
        public static int GetExceptionHash(Exception exception)
        {
            var _eMask = 0x0000FFFF;
            int _hResult = 0;
            var _propertys = exception.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (_propertys != null && _propertys.Count() > 0)
                _hResult = (int)_propertys.Where(z => z.Name.Equals("HResult")).First().GetValue(exception, null);
            // Example: an HResult of 0x80070070 masks to 0x0070, which is 112; the high bits,
            // including the sign, are dropped.
            _hResult = _hResult & _eMask;
            if (_hResult == 5664)
            {
                _hResult = 112;
            }
            return _hResult;
        }
    }
}
