/*
 * Passes user reads, updates and previous-password checks to a UserRepository that is built fresh
 * on every call. The server and database names given to the constructor decide which repository
 * constructor is used. The parameterless constructor leaves both names null, so each call then
 * uses the repository's own parameterless constructor.
 */
using ZalsaRen.AlrodorGo.DataAccess.Repositories;
using ZalsaRen.AlrodorGo.Entities;
using System;
using System.Collections.Generic;

namespace ZalsaRen.AlrodorGo.Mobility
{
    public class UserManager
    {
        /// <summary>
        /// Set only by the two-argument constructor and read on every call, so all calls go to the
        /// same target.
        /// </summary>
        private readonly string _serverName;
        private readonly string _databaseName;

        public UserManager()
        {

        }

        public UserManager(string serverName, string databaseName)
        {
            _serverName = serverName;
            _databaseName = databaseName;
        }

        public List<UserEntity> GetUsers()
        {
            try
            {
                return GetUserRepository(_serverName, _databaseName).GetUserData();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<UserEntity> GetUsers(int userID)
        {
            try
            {
                return GetUserRepository(_serverName, _databaseName).GetUserData(userID);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public List<UserEntity> GetUsers(string searchData, int searchType)
        {
            return GetUserRepository(_serverName, _databaseName).GetUserData(searchData, searchType);
        }

        public bool UpdateAlrodorUsers(List<UserEntity> userList)
        {
            try
            {
                GetUserRepository(_serverName, _databaseName).UpdateUsers(userList);
                // The result is true only when UpdateUsers returns. A failure rethrows instead, so
                // false is never returned.
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool UpdateAlrodorUser(UserEntity userList)
        {
            try
            {
                GetUserRepository(_serverName, _databaseName).UpdateUser(userList);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public bool CheckPrevPassword(int userID, string pwd)
        {
            return GetUserRepository(_serverName, _databaseName).CheckPrevPassword(userID, pwd);
        }

        UserRepository GetUserRepository(string serverName, string databaseName)
        {
            // Only the database name is tested. For example, ("srv", " ") still selects new
            // UserRepository(), ignoring "srv".
            return string.IsNullOrWhiteSpace(databaseName) ? new UserRepository() : new UserRepository(serverName, databaseName);
        }
    }
}
