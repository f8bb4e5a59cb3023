/*
 * Lists effect kinds, numbered implicitly: None 0, Normal 1, Image 2, Draw 3.
 */
namespace Project.Structure.SModel
{
    public enum EffectEnum
    {
        None = 0,
        Normal,
        Image,
        Draw
    }

}
