/*
 * Exposes JSON WebSocket APIs that browser clients call and relays device reads back to them.
 * Subscribe stores the client's Role in its session tag, points the three services' OnRead at this
 * controller's handlers, and turns each device on if any session has the matching flag. The
 * handlers run when a service reports a read. They find matching sessions through the listener's
 * session manager and push the read with InvokeApi, ignoring per-session send errors so one client
 * cannot stop delivery to the rest. OnExecuting and OnException log each API call and failure.
 */
using Microsoft.Extensions.Logging;
using NetworkSocket.Core;
using NetworkSocket.WebSocket;
using ReaderApp.Applications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ReaderApp.WebSockets
{
    /// <summary>
    /// 提供Api供网页调用
    /// </summary>
    public class WebSocketController : JsonWebSocketApiService
    {
        private readonly WebSocketListener listener;
        private readonly CameraService cameraService;
        private readonly IdCardService idCardService;
        private readonly IFingerprintService fingerprintService;
        private readonly ILogger<WebSocketController> logger;

        public WebSocketController(
            WebSocketListener listener,
            CameraService cameraService,
            IdCardService idCardService,
            IFingerprintService fingerprintService,
            ILogger<WebSocketController> logger)
        {
            this.listener = listener;
            this.cameraService = cameraService;
            this.idCardService = idCardService;
            this.fingerprintService = fingerprintService;
            this.logger = logger;
        }

        /// <summary>
        /// 获取软件版本
        /// </summary>
        /// <returns></returns>
        [Api]
        public string GetVersion()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}";
        }

        /// <summary>
        /// 关注设备
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        [Api]
        public bool Subscribe(Role role)
        {
            // The controller is a singleton, so each Subscribe assigns the same handlers; until
            // the first Subscribe, OnRead is null and reads are dropped.
            cameraService.OnRead = CameraReader_OnRead;
            idCardService.OnRead = IdReader_OnRead;
            fingerprintService.OnRead = this.FpReader_OnRead;

            // Replaces any earlier role of this session; Subscribe(CameraReader) after
            // Subscribe(IdReader) leaves only the camera.
            this.CurrentContext.Session.Tag.Set("Role", role);

            // Runs after the tag is stored, so this session's new role already counts toward the
            // flags below.
            var sessions = this.CurrentContext.AllSessions.FilterWrappers<JsonWebSocketSession>();

            // 有任意客户端连接着本服务，才开启摄像头
            cameraService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.CameraReader));

            // 有任意客户端连接着本服务，才开启身份证读卡
            idCardService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.IdReader));

            // 有任意客户端连接着本服务，才开启指纹读卡
            fingerprintService.Enable = sessions.Any(item =>
                    item.Tag.Get("Role").As<Role>(Role.UnKonw).HasFlag(Role.FpReader));

            return true;
        }

        protected override void OnExecuting(ActionContext filterContext)
        {
            this.logger.LogInformation(filterContext.Action.ApiName);
            base.OnExecuting(filterContext);
        }

        protected override void OnException(ExceptionContext filterContext)
        {
            this.logger.LogError(filterContext.Exception, filterContext.Action.ApiName);
            base.OnException(filterContext);
        }

        /// <summary>
        /// 身份证读取事件
        /// </summary>
        private void IdReader_OnRead(IdResult result)
        {
            this.logger.LogInformation(nameof(IdReader_OnRead));

            var sessions = this.GetSessionByRole(Role.IdReader);
            foreach (var session in sessions)
            {
                try
                {
                    session.InvokeApi("OnReadIdCard", result);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 指纹读取事件
        /// </summary>
        private void FpReader_OnRead(string fpBase64)
        {
            this.logger.LogInformation(nameof(FpReader_OnRead));
            var sessions = this.GetSessionByRole(Role.FpReader);
            foreach (var session in sessions)
            {
                try
                {
                    session.InvokeApi("OnReadFingerPrint", fpBase64);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 摄像头拍摄事件
        /// </summary>
        /// <param name="base64"></param>
        private void CameraReader_OnRead(string base64)
        {
            var sessions = this.GetSessionByRole(Role.CameraReader);
            foreach (var session in sessions)
            {
                try
                {
                    session.InvokeApi("OnReadCameraImage", base64);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 获取关注指定设备的客户端
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        private IEnumerable<JsonWebSocketSession> GetSessionByRole(Role role)
        {
            // A session matches only when it has every bit of role; a tag of 5
            // (IdReader|CameraReader) & 4 equals 4, so it receives camera images. The listener's
            // session manager is used because these handlers are called from the device services,
            // not from inside a client request.
            return this.listener.SessionManager.FilterWrappers<JsonWebSocketSession>().Where(item =>
                (item.Tag.Get("Role").As<Role>(Role.UnKonw) & role) == role);
        }
    }
}
