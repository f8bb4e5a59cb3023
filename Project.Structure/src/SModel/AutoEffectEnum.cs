/*
 * Names automatic effect strengths; medium is an alias sharing value 2 with normal.
 */
namespace Project.Structure.SModel
{
    public enum AutoEffectEnum
    {
        weak = 0,
        strong = 1,
        normal = 2,
        medium = normal
    }

}
