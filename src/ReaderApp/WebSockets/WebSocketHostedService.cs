/*
 * Wires the plug and the JSON WebSocket middleware into the listener when constructed, starts
 * listening when the host starts, and disposes the listener when it stops.
 * SingletonDependencyResolver takes API controllers straight from the host's service provider, so
 * the middleware uses the registered singleton WebSocketController and its shared device services
 * instead of new instances. TerminateService does nothing, leaving disposal of those instances to
 * the container.
 */
using Microsoft.Extensions.Hosting;
using NetworkSocket.Core;
using NetworkSocket.WebSocket;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ReaderApp.WebSockets
{
    /// <summary>
    /// 进行Websocket
    /// </summary>
    class WebSocketHostedService : IHostedService
    {
        private readonly WebSocketListener listener;

        public WebSocketHostedService(WebSocketListener listener, WebScoketPlug plug, IServiceProvider serviceProvider)
        {
            // The plug is attached before Start, so OnDisconnected covers every client from the
            // first connection.
            listener.UsePlug(plug);
            listener.Use<JsonWebSocketMiddleware>().DependencyResolver = new SingletonDependencyResolver(serviceProvider);
            listener.KeepAlivePeriod = TimeSpan.FromSeconds(30);
            this.listener = listener;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            this.listener.Start();
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            this.listener.Dispose();
            return Task.CompletedTask;
        }

        class SingletonDependencyResolver : IDependencyResolver
        {
            private readonly IServiceProvider serviceProvider;

            public SingletonDependencyResolver(IServiceProvider serviceProvider)
            {
                this.serviceProvider = serviceProvider;
            }

            public object GetService(Type serviceType)
            {
                return this.serviceProvider.GetService(serviceType);
            }

            public void TerminateService(IDisposable service)
            {
            }
        }
    }
}
