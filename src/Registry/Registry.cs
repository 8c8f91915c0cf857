namespace Registry
{
	/// <summary>
	/// The device registry's root keys. Each hive is opened by its handle (RootKeys) through the
	/// platform registry.
	/// </summary>
	public class Registry
	{
		public static readonly RegistryKey CurrentUser = new RegistryKey(RootKeys.CurrentUser);
		public static readonly RegistryKey LocalMachine = new RegistryKey(RootKeys.LocalMachine);
	}
}
