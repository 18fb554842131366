// The parts keep their state in the static Cache (database file, certificate, URLs): test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
