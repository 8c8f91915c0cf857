/*
 * Registry root keys as fixed unsigned 32-bit values, visible only within this assembly.
 */
namespace Registry
{
	internal enum RootKeys : uint
	{
		ClassesRoot = 0x80000000,
		CurrentUser = 0x80000001,
		LocalMachine = 0x80000002,
		Users = 0x80000003
	}
}
