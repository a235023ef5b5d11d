using Automotive_Refrigerant_Config_Pro;
using System.Windows;

namespace Automotive_Refrigerant_Config_Pro
{
	public partial class App : Application
	{
	}
}
