/*
 * Stores the main window's position, size and maximised flag; each coordinate starts at -1 and
 * IsMaximised at false.
 */
namespace LPRCommon.Config
{
	public class ApplicationUISetup
	{
		public ApplicationUISetup()
		{
		}

		public int MainWindowTop = -1 ;
		public int MainWindowLeft = -1 ;
		public int MainWindowWidth = -1 ;
		public int MainWindowHeight = -1 ;
		public bool IsMaximised ;
	}
}
