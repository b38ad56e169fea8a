// Stands in for AotHelper of the Unity fork of Newtonsoft.Json (absent from the NuGet package).
// On .NET the serializer needs no ahead-of-time help, so EnsureList does nothing.
namespace Newtonsoft.Json.Utilities
{
	public static class AotHelper
	{
		public static void EnsureList<T>() { }
	}
}
