using Xunit;

// The app's IoC container, settings and Forms platform are process-wide, as on a phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
