// Stand-in for NetworkSocket's TcpListener (not served by any registry): accepts TCP connections,
// hands each to the middlewares and raises the plugs' OnDisconnected after removing the session.
using System.Net;
using System.Net.Sockets;

namespace NetworkSocket
{
    /// <summary>
    /// 表示Tcp监听器
    /// </summary>
    public class TcpListener : IDisposable
    {
        private readonly List<Plugs.PlugBase> plugs = new();
        private readonly List<IMiddleware> middlewares = new();
        private readonly SessionManager sessionManager = new();
        private System.Net.Sockets.TcpListener listener;

        /// <summary>
        /// 获取或设置Tcp保活周期
        /// </summary>
        public TimeSpan KeepAlivePeriod { get; set; }

        /// <summary>
        /// 获取所有会话
        /// </summary>
        public ISessionManager SessionManager => this.sessionManager;

        /// <summary>
        /// 使用插件
        /// </summary>
        public void UsePlug(Plugs.PlugBase plug)
        {
            this.plugs.Add(plug);
        }

        /// <summary>
        /// 使用中间件
        /// </summary>
        public T Use<T>() where T : IMiddleware, new()
        {
            var middleware = new T();
            this.middlewares.Add(middleware);
            return middleware;
        }

        /// <summary>
        /// 开始监听所有网卡的指定端口
        /// </summary>
        public void Start(int port)
        {
            this.listener = new System.Net.Sockets.TcpListener(IPAddress.Any, port);
            this.listener.Start();
            _ = this.AcceptAsync(this.listener);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Dispose()
        {
            this.listener?.Dispose();
        }

        private async Task AcceptAsync(System.Net.Sockets.TcpListener listener)
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = this.HandleAsync(client);
            }
        }

        private async Task HandleAsync(TcpClient client)
        {
            if (this.KeepAlivePeriod > TimeSpan.Zero)
            {
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                client.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, (int)this.KeepAlivePeriod.TotalSeconds);
            }

            var context = new Contenxt(client.GetStream(), this.sessionManager);
            this.sessionManager.Add(context);
            try
            {
                foreach (var middleware in this.middlewares)
                {
                    await middleware.InvokeAsync(context);
                }
            }
            catch (Exception) { }
            finally
            {
                this.sessionManager.Remove(context);
                client.Dispose();
                foreach (var plug in this.plugs)
                {
                    plug.RaiseDisconnected(this, context);
                }
            }
        }
    }

    /// <summary>
    /// 表示中间件，处理一个连接直到连接结束
    /// </summary>
    public interface IMiddleware
    {
        Task InvokeAsync(IContenxt context);
    }

    /// <summary>
    /// 表示连接的上下文
    /// </summary>
    public interface IContenxt
    {
        /// <summary>
        /// 获取连接的数据流
        /// </summary>
        Stream Stream { get; }

        /// <summary>
        /// 获取或设置会话的包装对象
        /// </summary>
        object Wrapper { get; set; }

        /// <summary>
        /// 获取所有会话
        /// </summary>
        ISessionManager AllSessions { get; }
    }

    /// <summary>
    /// 表示会话管理器
    /// </summary>
    public interface ISessionManager
    {
        /// <summary>
        /// 获取指定类型的会话包装对象
        /// </summary>
        IEnumerable<T> FilterWrappers<T>() where T : class;
    }

    class Contenxt(Stream stream, ISessionManager allSessions) : IContenxt
    {
        public Stream Stream => stream;

        public object Wrapper { get; set; }

        public ISessionManager AllSessions => allSessions;
    }

    class SessionManager : ISessionManager
    {
        private readonly List<IContenxt> contexts = new();

        public void Add(IContenxt context)
        {
            lock (this.contexts) this.contexts.Add(context);
        }

        public void Remove(IContenxt context)
        {
            lock (this.contexts) this.contexts.Remove(context);
        }

        public IEnumerable<T> FilterWrappers<T>() where T : class
        {
            lock (this.contexts) return this.contexts.Select(item => item.Wrapper).OfType<T>().ToArray();
        }
    }

    /// <summary>
    /// 表示会话的标签
    /// </summary>
    public interface ITag
    {
        TagItem Get(string key);

        void Set(string key, object value);
    }

    /// <summary>
    /// 表示标签的一项
    /// </summary>
    public class TagItem(object value)
    {
        /// <summary>
        /// 转换为指定类型，不是该类型时返回默认值
        /// </summary>
        public T As<T>(T defaultValue) => value is T item ? item : defaultValue;
    }
}

namespace NetworkSocket.Plugs
{
    /// <summary>
    /// 表示插件的基类
    /// </summary>
    public abstract class PlugBase
    {
        /// <summary>
        /// 会话断开后（已从会话管理器移除）
        /// </summary>
        protected virtual void OnDisconnected(object sender, IContenxt context)
        {
        }

        internal void RaiseDisconnected(object sender, IContenxt context) => this.OnDisconnected(sender, context);
    }
}

namespace NetworkSocket.Core
{
    /// <summary>
    /// 标记为可供客户端调用的Api
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ApiAttribute(string name = null) : Attribute
    {
        /// <summary>
        /// 获取Api名称，为null时使用方法名
        /// </summary>
        public string Name => name;
    }

    /// <summary>
    /// 表示服务的提供者
    /// </summary>
    public interface IDependencyResolver
    {
        object GetService(Type serviceType);

        void TerminateService(IDisposable service);
    }
}
