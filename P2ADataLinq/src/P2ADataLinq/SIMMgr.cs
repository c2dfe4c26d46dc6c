/*
 * Creates one shared joystick manager and one shared hot-key manager on first access. Close goes
 * through the same getter, so it creates and initialises a joystick manager if none exists yet.
 */
namespace P2ADataLinq
{
	using System.Windows.Forms;

	public class SIMMgr
	{
		private static JoystickMgr joystickMgr;
		private static HotKeyMgr hotKeyMgr;

		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

		public static JoystickMgr JoyStickMgr
		{
			get
			{
				if (joystickMgr == null)
				{
					joystickMgr = new JoystickMgr();
					// Init runs once, right after construction, so every later caller gets an
					// already initialised instance.
					joystickMgr.Init();
				}
				return joystickMgr;
			}
		}

		public static HotKeyMgr HotKeyMgr
		{
			get
			{
				if (hotKeyMgr == null)
				{
					hotKeyMgr = new HotKeyMgr();
				}
				return hotKeyMgr;
			}
		}

		public static void Close()
		{
			JoyStickMgr.Close(false);
		}
	}
}
