/*
 * Exposes the application's settings in five sections. The services here read the server, logging
 * and directory sections.
 */
namespace AlvaRen.Config
{
    public interface IConfigSettings
    {
        AppSettings AppSettings { get; }

        LogSettings LogSettings { get; }

        MonitoringSettings MonitoringSettings { get; }

        ServerSettings ServerSettings { get; }
        
        DirSettings DirSettings { get; }
    }
}
