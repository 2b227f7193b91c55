// Stand-in for NetworkSocket's JsonWebSocketApiService and its filter contexts (not served by any registry).
using System.Reflection;

namespace NetworkSocket.WebSocket
{
    /// <summary>
    /// 表示JsonWebSocket的Api服务，[Api]方法供客户端调用
    /// </summary>
    public abstract class JsonWebSocketApiService
    {
        private readonly AsyncLocal<ActionContext> currentContext = new();

        /// <summary>
        /// 获取当前调用的上下文
        /// </summary>
        protected ActionContext CurrentContext => this.currentContext.Value;

        /// <summary>
        /// Api执行前
        /// </summary>
        protected virtual void OnExecuting(ActionContext filterContext)
        {
        }

        /// <summary>
        /// Api执行异常时
        /// </summary>
        protected virtual void OnException(ExceptionContext filterContext)
        {
        }

        internal object Execute(ActionContext context, object[] args)
        {
            this.currentContext.Value = context;
            try
            {
                this.OnExecuting(context);
                return context.Action.Method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception ex)
            {
                this.OnException(new ExceptionContext(context, ex));
                throw;
            }
        }
    }

    /// <summary>
    /// 表示Api调用的上下文
    /// </summary>
    public class ActionContext(JsonWebSocketSession session, ISessionManager allSessions, ApiAction action)
    {
        public JsonWebSocketSession Session => session;

        public ISessionManager AllSessions => allSessions;

        public ApiAction Action => action;
    }

    /// <summary>
    /// 表示Api异常的上下文
    /// </summary>
    public class ExceptionContext(ActionContext context, Exception exception) : ActionContext(context.Session, context.AllSessions, context.Action)
    {
        /// <summary>
        /// 获取Api执行的异常
        /// </summary>
        public Exception Exception => exception;

        /// <summary>
        /// 获取或设置异常是否已处理
        /// </summary>
        public bool ExceptionHandled { get; set; }
    }

    /// <summary>
    /// 表示一个Api
    /// </summary>
    public class ApiAction(string apiName, MethodInfo method)
    {
        public string ApiName => apiName;

        internal MethodInfo Method => method;
    }
}
