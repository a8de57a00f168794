/*
 * Exposes HTTP endpoints for login, users, roles, branches, logs, team changes, messages and
 * system records, and each one hands its work to a UserService that it creates and disposes inside
 * the action. Every action writes its outcome into the one ApiResultModel field built in the
 * constructor and returns that same object. The constructor presets Code to 400. Only Login picks
 * the code from the service result; every other action sets 200 once the service call returns.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using pelnoLio.BLL;
using pelnoLio.BLL.Base;
using pelnoLio.Controllers.Base;
using pelnoLio.Models;
using pelnoLio.Models.Base;
using pelnoLio.Utils;

namespace pelnoLio.Controllers
{
    public class UserController : BaseController
    {
        /// <summary>
        /// Shared response envelope for this controller instance; actions change it and return it
        /// rather than building a new one.
        /// </summary>
        ApiResultModel apiResultModel;
        public UserController()
        {
            // Code starts at 400, so the response reads as failed unless an action sets it
            // otherwise.
            apiResultModel = new ApiResultModel()
            {
                Code = 400,
            };
        }
        /// <summary>
        /// HTTP:POST
        /// 密码登录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel Login(dynamic dy)
        {
            // The using block disposes the service when the action leaves, after its result has
            // been stored in the envelope.
            using (var userBLL = new UserService())
            {
                Log.Debug("调用Login");
                // Because dy is dynamic, this call is bound at runtime, and its result is
                // converted to UserModel at runtime, which throws if the returned type does not
                // fit.
                UserModel userModel = userBLL.Login(dy);
                // A null user, or a user whose account is null, empty or whitespace, counts as
                // failed: an account of "  " leaves Code at 400, while an account of "a01" gives
                // 200.
                apiResultModel.Code = (userModel == null || (string.IsNullOrWhiteSpace(userModel?.account))) ? 400 : 200;
                // Result is set even on failure, so a user whose account is blank is still
                // returned together with Code 400.
                apiResultModel.Result = userModel;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResultModel GetUserList()
        {
            using (var userBLL = new UserService())
            {
                apiResultModel.Result = userBLL.GetUserModels();
                // Code is 200 whenever the service returns, even when the list is empty or null.
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 获取岗位列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResultModel GetRoleList()
        {
            using (var userBLL = new UserService())
            {
                apiResultModel.Result = userBLL.GetRoleModels();
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 获取机构列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResultModel GetBranchList()
        {
            using (var userBLL = new UserService())
            {
                apiResultModel.Result = userBLL.GetBranchModels();
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 保存日志
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveLog(SysLogModel sysLogModel)
        {
            using (var userBLL = new UserService())
            {
                // The service's return value goes through unchanged as Result, and Code does not
                // depend on it.
                apiResultModel.Result = userBLL.SaveLog(sysLogModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 根据角色获取用户列表
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetUserByRoleList(UserModel userModel)
        {
            using (var userBLL = new UserService())
            {
                // The posted UserModel is passed on as the filter for the lookup by role.
                apiResultModel.Result = userBLL.GetUserModelsByRole(userModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveUser(UserModel userModel)
        {
            using (var userBLL = new UserService())
            {
                // As with the other saves, Code is 200 whatever SaveUser returns.
                apiResultModel.Result = userBLL.SaveUser(userModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 保存角色信息
        /// </summary>
        /// <param name="roleModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveRole(RoleModel roleModel)
        {
            using (var userBLL = new UserService())
            {
                // Code is 200 whatever SaveRole returns.
                apiResultModel.Result = userBLL.SaveRole(roleModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 保存机构信息
        /// </summary>
        /// <param name="branchModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveBranch(BranchModel branchModel)
        {
            using (var userBLL = new UserService())
            {
                // Code is 200 whatever SaveBranch returns.
                apiResultModel.Result = userBLL.SaveBranch(branchModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 调班 修改之前老师的上课记录（班级房间对应的老师修改）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel DelTeam(dynamic dy)
        {
            using (var userBLL = new UserService())
            {
                // The request payload is serialized to JSON and logged before the service runs, so
                // it is recorded even if DelTeam throws.
                Log.Debug("调用DelTeam,数据：" + SerializeHelper.JsonSerialize(dy));
                // As in Login, the dynamic argument makes this a runtime-bound call.
                apiResultModel.Result = userBLL.DelTeam(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        /// <summary>
        /// 保存留言
        /// </summary>
        /// <param name="messageModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveMsg(MessageModel messageModel)
        {
            using (var userBLL = new UserService())
            {
                // Code is 200 whatever SaveMsg returns.
                apiResultModel.Result = userBLL.SaveMsg(messageModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
        /// <summary>
        /// 获取留言列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResultModel GetMsgList()
        {
            using (var userBLL = new UserService())
            {
                // The message list is returned as the service gives it, with Code 200.
                apiResultModel.Result = userBLL.GetMessageModels();
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        /// <summary>
        /// 获取系统列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ApiResultModel GetSystem()
        {
            using (var userBLL = new UserService())
            {
                // The system records are returned as the service gives them, with Code 200.
                apiResultModel.Result = userBLL.GetSystemModels();
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        /// <summary>
        /// 保存系统信息
        /// </summary>
        /// <param name="systemModel"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveSystem(SystemModel systemModel)
        {
            using (var userBLL = new UserService())
            {
                // Code is 200 whatever SaveSystemModel returns.
                apiResultModel.Result = userBLL.SaveSystemModel(systemModel);
                apiResultModel.Code = 200;
                return apiResultModel;
            }

        }
    }
}
