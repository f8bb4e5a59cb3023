/*
 * Brands that BrandTool.GetBrandType can return; MORE, with value zero, is the fallback for any
 * code or name not listed here.
 */
namespace Core.Connection.Android.Enums
{
    public enum DeviceBrandType
    {
        MORE = 0,
        SAMSUNG = 1,
        HUAWEI = 2,
        XIAOMI = 3,
        OPPO = 4,
        MOTOROLA = 5,
        LG = 6,
        ONEPLUS = 7,
        VIVO = 8,
        GOOGLE = 9,
        SONY = 10,
        LENOVO = 11,
        ASUS = 12,
        HTC = 13,
        MEIZU = 14
    }
}
