/*
 * Starts an editor with a file path, extra arguments and a loading point, then reports output
 * lines and the exit code through events.
 */
using System;

namespace VidHacker_Common.Utilities
{
    public interface IEditorProcessService
    {
        event EventHandler<string> OutputDataReceived;

        event EventHandler<int> ExitReceived;

        void StartEditor(string filepath, string otherArgs,string loadingPoint);
    }
}
