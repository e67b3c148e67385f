using System.Runtime.CompilerServices;
using System.Text;

namespace FahrpultLib
{
	internal static class ModuleInit
	{
		/// <summary>
		/// The parsers read strings as code page 1252, which .NET provides only through this
		/// provider.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}
	}
}
