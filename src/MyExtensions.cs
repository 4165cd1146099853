namespace FrogDMG.MyExtensions
{
	// Named by EQEncounter.cs; it holds only what the program's own code calls from it, and
	// nothing calls anything from it today.
}
