/*
 * Mode choices numbered from ScrennAndCamera 0 to Customer 5 in order.
 */
namespace Project.Structure.SEnum
{
    public enum MainModel
    {
        ScrennAndCamera,
        Camera,
        Screen,
        Audio,
        Window,
        Customer
    }
}
