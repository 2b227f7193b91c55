/*
 * When a client disconnects, recomputes each device's Enable flag from the Role tags of the
 * sessions listed in the context, so a device is switched off once none of them asks for it. The
 * same three checks run in WebSocketController.Subscribe, so the two places must stay in step.
 * Assigning cameraService.Enable true reopens the camera even when it is already on.
 */
using Microsoft.Extensions.Logging;
using NetworkSocket;
using NetworkSocket.Plugs;
using NetworkSocket.WebSocket;
using ReaderApp.Applications;
using System.Linq;

namespace ReaderApp.WebSockets
{
    class WebScoketPlug : PlugBase
    {
        private readonly CameraService cameraService;
        private readonly IdCardService idCardService;
        private readonly IFingerprintService fingerprintService;
        private readonly ILogger<WebScoketPlug> logger;

        public WebScoketPlug(
            CameraService cameraService,
            IdCardService idCardService,
            IFingerprintService fingerprintService,
            ILogger<WebScoketPlug> logger)
        {
            this.cameraService = cameraService;
            this.idCardService = idCardService;
            this.fingerprintService = fingerprintService;
            this.logger = logger;
        }

        protected override void OnDisconnected(object sender, IContenxt context)
        {
            // A session with no Role tag falls back to UnKonw (0), so it never counts toward any
            // device.
            var sessions = context.AllSessions.FilterWrappers<JsonWebSocketSession>();

            // 有任意客户端连接着本服务，才开启摄像头
            cameraService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.CameraReader));

            // 有任意客户端连接着本服务，才开启身份证读卡
            idCardService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.IdReader));

            // 有任意客户端连接着本服务，才开启指纹读卡
            fingerprintService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.FpReader));

            this.logger.LogInformation(nameof(OnDisconnected));
        }
    }
}
