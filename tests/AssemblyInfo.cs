using Xunit;

// The jobs share files in the temp folder (the job and result files of 004, DriverFile.xml): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
