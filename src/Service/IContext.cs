/*
 * Declares the service contracts: a context that connects and runs get and post work, download and
 * upload layers that sit over transport APIs, a start/stop manager, and a monitor that calls sync
 * or async handlers. ConnectHandler lets a transport API call back into its context to connect, as
 * edtContext does when it assigns its own Connect.
 */
using System.Threading.Tasks;
using AlvaRen.Utils;

namespace AlvaRen.Service
{
    internal interface IContext
    {
        bool IsConnected { get; }

        bool Connect();

        bool Disconnect();

        bool Get();

        bool Post();

        Task<bool> GetAsync();

        Task<bool> PostAsync();
    }

    /// <summary>
    /// Matches a parameterless bool method, so an instance method such as a context's Connect can
    /// be assigned directly.
    /// </summary>
    public delegate bool ConnectHandler();

    public interface IDownload
    {
        bool Get();

        Task<bool> GetAsync();
    }

    public interface IDownloadAPI
    {
        ConnectHandler Connect { get; set; }

        bool Download(string path);

        Task<bool> DownloadAsync(string path);
    }

    public interface IManager
    {
        void Start();

        void Stop();        
    }

    public delegate void MonitoringEventHandler();

    /// <summary>
    /// The async handler yields one bool per piece of work, awaited as a single task.
    /// </summary>
    public delegate Task<System.Collections.Generic.IEnumerable<bool>> MonitoringEventHandlerAsync();

    internal interface IMonitoring
    {
        MonitoringEventHandler Handler { get; set; }

        MonitoringEventHandlerAsync HandlerAsync { get; set; }

        void Start();

        void Stop();
    }

    public interface IUpload
    {
        bool Post();

        Task<bool> PostAsync();
    }

    public interface IUploadAPI
    {
        ConnectHandler Connect { get; set; }

        bool Upload(sftpFile file);

        Task<bool> UploadAsync(sftpFile file);
    }
}
