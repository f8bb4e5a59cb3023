/*
 * Carries status data. It holds a pid request and a worker report that combines a state string, a
 * sequence number, a recording context of flags, error code and duration, and a list of
 * TSIOContext entries with index, path, duration, parent and tail marker. DiskNoticeContext pairs
 * free space with a level.
 */
using System.Collections.Generic;

namespace Core.Contracts.JsonContracts;

public class StatusCommandJson
{
    public int pid { get; set; }
}

public class WorkerStatusJson
{
    public RecordingContext recordingstate { get; set; }

    public List<TSIOContext> tsstates { get; set; }

    public string WorkerState { get; set; }

    public int recorderSequence { get; set; }
}

public class RecordingContext
{
    public int capturewindowstate { get; set; }
    
    public bool startsuccess { get; set; }
    
    public bool errorocurred { get; set; }
    
    public int errorcode { get; set; }
    
    public double duration { get; set; }
    
    public bool complete { get; set; }
}

public class TSIOContext
{
    public int index { get; set; }
    
    public string filePath { get; set; }
    
    public double duration { get; set; }
    
    public string parent { get; set; }
    
    public int isTail { get; set; }
}

public class DiskNoticeContext
{
    public ulong freeSpace { get; set; }

    public int Level { get; set; }
}
