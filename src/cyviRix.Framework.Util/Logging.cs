/*
 * Gets a named log4net logger from this assembly's repository and sets its level, which persists
 * for that name.
 */
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace cyviRix.Framework.Util
{
	public static class Logging
	{
		public static ILog GetLogger(string name, Level level)
		{
			ILog logger = LogManager.GetLogger(typeof(Logging).Assembly, name);
			((Logger)logger.Logger).Level = level;
			return logger;
		}
	}
}
