/*
 * Frame-rate choices whose numeric values equal the number in each name, from 10 to 60.
 */
namespace VidHacker_Common.Model
{
    public enum EnumFPS
    {
        F10 = 10,
        F15 = 15,
        F20 = 20,
        F24 = 24,
        F25 = 25,
        F30 = 30,
        F50 = 50,
        F60 = 60
    }
}
