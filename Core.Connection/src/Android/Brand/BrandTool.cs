/*
 * Looks up the manufacturer for a vendor-id string and returns it as a name or as a
 * DeviceBrandType. The constructor builds a fixed table of four-character codes mapped to names.
 * Both lookups split the input on underscores, take the second piece, lowercase it and search the
 * table. GetBrand returns the name, or an empty string for an unknown code. GetBrandType turns the
 * name into an enum member and falls back to MORE.
 */
using Core.Connection.Android.Enums;
using System;
using System.Collections.Generic;

namespace Core.Connection.Android.Brand
{
    public class BrandTool
    {
        /// <summary>
        /// Both lookups lowercase their input first, so a key can only be found in its lowercase
        /// form.
        /// </summary>
        private Dictionary<string, string> resDict;

        public BrandTool()
        {
            resDict = new Dictionary<string, string>()
            {
                {"0489","Foxconn"},{"1782","Ivvi"},{"04c5","Fujitsu"},
                {"201e","Haier"},{"2116","KT Tech"},{"0482","Kyocera"},
                {"1d4d","Pegatron"},{"0471","Philips"},{"04da","Panasonic"},
                {"1f53","SK Telesys"},{"04dd","Sharp"},{"054c","Sony"},
                {"2340","Teleepoch"},{"0930","Toshiba"},{"9bb5","ViVo"},
                {"29a9","Smartisan"},{"0502","ACER"},{"1f3a","ALLWINNER"},
                {"1b8e","AMLOGIC"},{"0b05","ASUS"},{"413c","Dell Streak 7"},
                {"091e","GARMIN_ASUS"},{"271d","GIONEE"},{"18d1","GOOGLE"},
                {"109b","HISENSE"},{"0bb4","HTC"},{"12d1","HUAWEI"},
                {"24e3","K_TOUCH"},{"17ef","LENOVO"},{"2006","LENOVOMOBILE"},
                {"1004","LG"},{"25e3","LUMIGON"},{"22b8","MOTOROLA"},
                {"0e8d","MediaTek"},{"0409","NEC"},{"0955","NVIDIA"},
                {"22d9","OPPO"},{"2d95","vivo"},{"2257","OTGV"},
                {"10a9","PANTECH"},{"05c6","QUALCOMM"},{"2207","ROCKCHIP"},
                {"04e8","SAMSUNG"},{"0fce","SONY_ERICSSON"},{"2717","XIAOMI"},
                {"0a9d","Xiaomi"},{"2916","YOTADEVICES"},{"1ebf","YULONG_COOLPAD"},
                {"19d2","ZTE"},{"2a45","MeiZu"},{"2a70","OnePlus" },
                { "2ae5","Fairphone"},{"2b0e","LeShi"},{"29d5","DOOV"},
                {"2b4c","ZUK"},{"0fca","BlackBerry(Priv)"},{"2c73","360N4"},
                {"2e04","Nokia"},{"2e17","PH"},{"2314","INQ_Mobile"},
                {"2237","KOBO"},{"1949","Lab126"},{"0f1c","FUNAI"},
                {"0746","Onkyo"},{"04DA","Panasonic"},{"0451","TI"},
                {"0414","GIGABYTE"},{"0408","Quanta"}
            };
        }

        /// <param name="vid"></param>
        public string GetBrand(string vid)
        {
            // Only the text between the first and second underscore is used: "VID_12D1" gives
            // "12D1", which is found as "12d1" and returns "HUAWEI". Input without an underscore
            // makes the index throw, and so does a null vid.
            var code = vid.Split('_')[1];

            if (resDict.ContainsKey(code.ToLower()))
            {
                return resDict[code.ToLower()];
            }
            else
            {
                System.Diagnostics.Trace.TraceInformation("not support vid: " + vid);
            }
            return "";
        }

        /// <param name="vid"></param>
        public DeviceBrandType GetBrandType(string vid)
        {
            // MORE stays the result when the code is unknown or when the name has no matching enum
            // member.
            DeviceBrandType brandType = DeviceBrandType.MORE;
            var code = vid.Split('_')[1];
            if (resDict.ContainsKey(code.ToLower()))
            {

                var brandName = resDict[code.ToLower()];
                try
                {
                    // Enum.Parse is case-sensitive, so the name is upper-cased first. "OnePlus"
                    // becomes ONEPLUS, and both "ViVo" and "vivo" become VIVO. A name such as
                    // "Foxconn" has no member, so the parse throws, the exception is caught, and
                    // MORE is kept.
                    brandType = (DeviceBrandType)Enum.Parse(typeof(DeviceBrandType), brandName.ToUpper());
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.TraceInformation("Transfer Andoird Enums faled.Retune More Type");
                }
            }
            return brandType;
        }
    }
}
