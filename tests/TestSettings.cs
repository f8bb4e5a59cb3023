// The tests set process-wide environment variables (helper path, config folder) and start helper
// processes with time limits, so the classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
