using Service.Database.Entity;
using System.Windows.Media;

namespace Service.FontService
{
    /// <summary>
    /// Font service.
    /// </summary>
    public interface IFontService
    {
        /// <summary>
        /// Gets the custom font list.
        /// </summary>
        /// <param name="isRefresh">Whether to re-acquire.</param>
        /// <returns>Custom font list.</returns>
        public List<FontModel> GetCustomFonts(bool isRefresh = false);

        /// <summary>
        /// Gets the system font list.
        /// </summary>
        /// <param name="isRefresh">Whether to re-acquire.</param>
        /// <returns>System font list.</returns>
        public List<FontModel> GetSystemFonts(bool isRefresh = false);

        /// <summary>
        /// Synchronous network data.
        /// </summary>
        /// <returns>Number of font records stored; 0 if nothing was updated.</returns>
        public int SynchronousFontData();

        /// <summary>
        /// Update font status.
        /// </summary>
        /// <param name="fontModel">Font model.</param>
        /// <returns>Database update results.</returns>
        public int UpdateFontState(FontModel fontModel);

        /// <summary>
        /// Get Font Name 
        /// </summary>
        /// <param name="fontFamily">Font name</param>
        /// <param name="isInternal">Is it an internal name</param>
        /// <returns>font name</returns>
        public string GetFontName(FontFamily fontFamily, bool isInternal);

        /// <summary>
        /// Synchronous complete event.
        /// </summary>
        public event FontService.SynchCompleteEvent SynchComplete;
    }
}
