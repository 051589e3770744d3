/*
 * Holds a user's numeric id, string id and name, which stay -1, "Empty" and "User" until InitUser
 * or a setter replaces them. Each setter changes one value without checking it.
 */
using System;

namespace welvalin.welvalin.util
{
    [Serializable]
    public class EG_DefaultUser
    {
        protected int id = -1;
        protected string uid = "Empty";
        protected string userName = "User";

        public void InitUser(int id, string uid, string username)
        {
            this.id = id;
            this.uid = uid;
            this.userName = username;
        }

        public int GetUserId { get { return this.id; } }
        public string GetUserUId { get { return this.uid; } }
        public string GetUserName { get { return this.userName; } }

        public void SetUserId(int id)
        {
            this.id = id;
        }

        public void SetUserUId(string uid)
        {
            this.uid = uid;
        }

        public void SetUserName(string username)
        {
            this.userName = username;
        }
    }
}
