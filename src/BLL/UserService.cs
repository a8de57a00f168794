/*
 * Handles database reads and writes for users, roles, branches, operation logs, messages and
 * system notices through the inherited db connection. Every Save method uses one upsert pattern:
 * the entity is sorted into an insert or an update by its key, and neither timestamp column is
 * written. The user, role and branch lists skip soft-deleted rows, while messages and notices come
 * back newest first. Login attaches the role's rolepower to the matched user with a second query,
 * and DelTeam soft-deletes up to three entity kinds inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public class UserService : BaseBLL
    {

        #region 用户信息
        /// <summary>
        /// 保存用户信息
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        public bool SaveUser(UserModel userModel)
        {
            // Storageable checks the entity's key against the table, and ToStorage puts the row
            // into either the insert set or the update set, so only one of the next two commands
            // has a row to write.
            var updateModel = db.Storageable(userModel).ToStorage();
            // Leaving out updatetime and createtime means the model never sets these columns, so
            // their values come from the database or stay as already stored.
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            // The result is always true; a failed write shows up only as an exception from
            // ExecuteCommand.
            return true;
        }

        /// <summary>
        /// 密码登录：账号、密码匹配且未删除的用户，带角色权限；无则 null
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public UserModel Login(dynamic dy)
        {
            string account = dy.account, password = dy.password;
            // dy must carry account and password members, which are copied into typed strings so
            // the query compares plain values. Soft-deleted accounts never match, and First gives
            // null when no row matches.
            UserModel user = db.Queryable<UserModel>().Where(u => u.account == account && u.password == password && u.isdel != (int)IsDel.Delete).First();
            if (user != null)
            {
                // The role is looked up by the user's roleid; if no role row exists, rolepower
                // gets First's default for its type.
                user.rolepower = db.Queryable<RoleModel>().Where(r => r.id == user.roleid).Select(r => r.rolepower).First();
            }
            return user;
        }

        /// <summary>
        /// 获取用户列表（未删除）
        /// </summary>
        /// <returns></returns>
        public List<UserModel> GetUserModels()
        {
            return db.Queryable<UserModel>().Where(u => u.isdel != (int)IsDel.Delete).ToList();
        }

        /// <summary>
        /// 根据角色获取用户列表
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        public List<UserModel> GetUserModelsByRole(UserModel userModel)
        {
            // Only roleid is read from the argument model; the other fields have no effect.
            return db.Queryable<UserModel>().Where(u => u.roleid == userModel.roleid && u.isdel != (int)IsDel.Delete).ToList();
        }

        /// <summary>
        /// 获取某用户信息
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        public UserModel GetUserModel(UserModel userModel)
        {
            // WhereIF adds the id filter only for positive ids. With id 0 the query is unfiltered
            // and returns the first row of the whole table. Soft-deleted users are not excluded
            // here.
            return db.Queryable<UserModel>().WhereIF(userModel.id > 0, u => u.id == userModel.id).First();
        }
        #endregion

        #region  SysLog 系统操作记录
        /// <summary>
        /// 操作日志
        /// </summary>
        /// <param name="sysLogModel"></param>
        /// <returns></returns>
        public bool SaveLog(SysLogModel sysLogModel)
        {
            // Uses the same upsert pattern as SaveUser, so a log entry with an existing key is
            // overwritten rather than added.
            var updateModel = db.Storageable(sysLogModel).ToStorage();
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            return true;
        }

        #endregion
        #region 角色信息
        /// <summary>
        /// 保存角色
        /// </summary>
        /// <param name="roleModel"></param>
        /// <returns></returns>
        public bool SaveRole(RoleModel roleModel)
        {
            var updateModel = db.Storageable(roleModel).ToStorage();
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            return true;
        }

        /// <summary>
        /// 获取角色模型
        /// </summary>
        /// <returns></returns>
        public List<RoleModel> GetRoleModels()
        {
            return db.Queryable<RoleModel>().Where(r => r.isdel != (int)IsDel.Delete).ToList();
        }
        #endregion

        #region 获取科室团队信息
        /// <summary>
        /// 保存科室团队
        /// </summary>
        /// <param name="branchModel"></param>
        /// <returns></returns>
        public bool SaveBranch(BranchModel branchModel)
        {
            var updateModel = db.Storageable(branchModel).ToStorage();
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            return true;
        }

        /// <summary>
        /// 获取科室模型
        /// </summary>
        /// <returns></returns>
        public List<BranchModel> GetBranchModels()
        {
            return db.Queryable<BranchModel>().Where(b => b.isdel != (int)IsDel.Delete).ToList();
        }
        #endregion

        #region 通过string 删除科室，角色，用户
        /// <summary>
        /// 通过string 删除科室，角色，用户
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public bool DelTeam(dynamic dy)
        {

            try
            {
                // dy.BranchModel is serialized to JSON and then read back as a typed model; a
                // member that is absent or null gives a null model, which the checks below skip.
                BranchModel branch = SerializeHelper.JsonDeserialize<BranchModel>(SerializeHelper.JsonSerialize(dy.BranchModel));
                RoleModel role = SerializeHelper.JsonDeserialize<RoleModel>(SerializeHelper.JsonSerialize(dy.RoleModel));
                UserModel user = SerializeHelper.JsonDeserialize<UserModel>(SerializeHelper.JsonSerialize(dy.UserModel));
                try
                {
                    db.BeginTran();
                    // A model is written only when its isdel already equals Delete. For example, a
                    // branch sent with isdel set to another value is ignored, while the role and
                    // user can still be deleted.
                    if (branch != null && branch.isdel == (int)IsDel.Delete)
                    {
                        // The UpdateColumnsIF condition repeats the enclosing if, so it always
                        // holds here: only the isdel column of the row with the matching key
                        // changes.
                        db.Updateable<BranchModel>(branch).UpdateColumnsIF(branch != null && branch.isdel == (int)IsDel.Delete, up => up.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                    }
                    if (role != null && role.isdel == (int)IsDel.Delete)
                    {
                        db.Updateable<RoleModel>(role).UpdateColumnsIF(role != null && role.isdel == (int)IsDel.Delete, up => up.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                    }
                    if (user != null && user.isdel == (int)IsDel.Delete)
                    {
                        db.Updateable<UserModel>(user).UpdateColumnsIF(user != null && user.isdel == (int)IsDel.Delete, up => up.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                    }
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    // Rolling back undoes any update already made in this call, so the three soft
                    // deletes succeed or fail together. Rethrowing hands the error to the outer
                    // catch.
                    db.RollbackTran();
                    throw;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Serialization errors and rolled-back updates both end here and are logged, so
                // callers see only the false result.
                Log.Error("删除操作异常", ex);
            }
            return false;
        }
        #endregion

        #region 消息
        /// <summary>
        /// 保存消息
        /// </summary>
        /// <param name="messageModel"></param>
        /// <returns></returns>
        public bool SaveMsg(MessageModel messageModel)
        {
            var updateModel = db.Storageable(messageModel).ToStorage();
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            return true;
        }


        /// <summary>
        /// 获取消息模型
        /// </summary>
        /// <returns></returns>
        public List<MessageModel> GetMessageModels()
        {
            // Only messages whose isread is not 1 are returned, with the most recently updated
            // first; isdel is not checked.
            return db.Queryable<MessageModel>().Where(u => u.isread != 1).OrderByDescending(o => o.updatetime).ToList();
        }
        #endregion

        #region 系统提示
        /// <summary>
        /// 获取系统提示模型
        /// </summary>
        /// <returns></returns>
        public List<SystemModel> GetSystemModels()
        {
            // Every notice row is returned with no soft-delete filter, most recently updated
            // first.
            return db.Queryable<SystemModel>().OrderByDescending(o => o.updatetime).ToList();
        }

        /// <summary>
        /// 保存系统提示模型
        /// </summary>
        /// <param name="systemModel"></param>
        /// <returns></returns>
        public bool SaveSystemModel(SystemModel systemModel)
        {
            // Uses the same key-based upsert as the other Save methods, so saving a notice with an
            // existing key replaces its stored fields.
            var updateModel = db.Storageable(systemModel).ToStorage();
            updateModel.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            updateModel.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
            return true;
        }
        #endregion
    }
}
