/*
 * Web API filters that set up logging and handle failures. Before each action, WebApiAttribute
 * builds a LogInit and calls InitLog, which points the logger at a "Log" folder under the
 * application base directory and applies the shared static LogConfig, with all four levels
 * switched on. GlobalExceptionFilter logs an unhandled exception and replaces the response with a
 * 500 ApiResultModel.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using pelnoLio.Models;
using pelnoLio.Models.Base;
using pelnoLio.Utils;

namespace pelnoLio.Attribute
{
    /// <summary>
    /// web访问属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class WebApiAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// 在Action执行前执行
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            LogInit logInit = new LogInit();

            try
            {
                logInit.InitLog();//初始化日志配置
            }
            catch
            {
                // A single retry: if this second call also throws, the exception leaves
                // OnActionExecuting, so the base call below is skipped.
                logInit.InitLog();//初始化失败再次初始化
            }
            base.OnActionExecuting(actionContext);
        }


        /// <summary>
        /// 在Action执行后执行
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null)
            {
                // When the action threw, the base handler is skipped and the exception stays on
                // the context.
                return;//报错不执行
            }
            base.OnActionExecuted(actionExecutedContext);
        }
    }

    /// <summary>
    /// 报错状态返回
    /// </summary>
    public class GlobalExceptionFilter : ExceptionFilterAttribute
    {
        /// <summary>
        /// 调用OnException
        /// </summary>
        /// <param name="context"></param>
        public override void OnException(HttpActionExecutedContext context)
        {

            Log.Error("服务器内部异常", context.Exception);

            ApiResultModel apiResult = new ApiResultModel()
            {
                Code = (int)HttpStatusCode.InternalServerError,
                Message = "Service Error!"
            };

            // The client gets only a fixed message, with Code equal to the HTTP status 500; the
            // exception details go only to the log.
            context.Response = context.Request.CreateResponse(HttpStatusCode.InternalServerError, apiResult);
        }
    }

    /// <summary>
    /// 日志初始化
    /// </summary>
    public class LogInit
    {
        /// <summary>
        /// 日志配置
        /// </summary>
        public static LogConfig LogConfig = new LogConfig()
        {
            IsWriteDebug = true,
            IsWriteError = true,
            IsWriteInfo = true,
            IsWriteTrace = true
        };

        /// <summary>
        /// 初始化日志配置
        /// </summary>
        public void InitLog()
        {
            Log.Init(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log"));
            // InitLog runs before every action, so changes to the static LogInit.LogConfig apply
            // from the next request.
            Log.SetLogConfig(LogConfig);
        }
    }
}
