// Some tests point the data folder and the language at their own values (process-wide state).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
