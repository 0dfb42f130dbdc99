// log4net reads its loggers from log4net.config beside the executable.
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]
