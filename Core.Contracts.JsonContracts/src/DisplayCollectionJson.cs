/*
 * Describes a batch of window changes: handle lists for added, modified and removed windows, plus
 * cached DisplayMedia entries with title, handle, rectangle and DPI scale.
 */
using NamePipe.Core.IPC;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Core.Contracts.JsonContracts;

public class DisplayMediaCollection
{
    public List<long> addeditems { get; set; }

    public List<long> Modifieditems { get; set; }

    public List<DisplayMedia> cachehwnds { get; set; }

    public List<long> removehwnds { get; set; }

    public override string ToString()
    {
        string content = base.ToString();
        // The null-conditional makes the count render empty when addeditems is null instead of
        // throwing.
        return $"{content} Count:{addeditems?.Count}";
    }
}

public class DisplayMedia
{
    public DisplayMedia()
    {
        // Each new instance gets a random int by hashing a fresh Guid, and the setter can
        // overwrite it.
        guid = Guid.NewGuid().GetHashCode();
    }

    public int guid { get; set; }

    public string title { get; set; }

    public long hwnd { get; set; }

    public Rect rect { get; set; }

    public PointJ dpiscale { get; set; } 
}

/// <summary>
/// The primary constructor seeds both properties, and there is no parameterless constructor.
/// </summary>
public class PointJ(double x, double y)
{
    public double x { get; set; } = x;

    public double y { get; set; } = y;
}
