/*
 * Carries six string fields describing a created video, such as resolution, area, size and upload.
 */
namespace Project.Structure.SModel;

public class CreateVideoGA4Model
{
    public string way { get; set; }   
    public string resolution { get; set; }   
    public string area { get; set; }   
    public string time { get; set; }   
    public string size { get; set; }   
    public string upload { get; set; }  
}
