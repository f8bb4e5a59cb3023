/*
 * Project sync file entries; HistoryModel matches projectname to find the process holding a
 * project.
 */
using System.Collections.Generic;

namespace VidHacker_Common.Model;

public class ProjectList
{
    public List<ProcessModel> processModels { get; set; }
}

public class ProcessModel
{
    public string projectname { get; set; }
    public int processID { get; set; }

    public int MainHwnd { get; set; }
}
