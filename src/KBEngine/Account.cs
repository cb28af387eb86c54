/*
 * Account entity that asks for the server time once it is initialised. OnServerTime stores the
 * reply in ServerTime, and only after that sends reqJoin.
 */
namespace KBEngine
{
using UnityEngine; 
	
	public class Account : Entity
	{
		public Account()
		{
		}  
		
		public override void __init__()
		{
            base.__init__();
            //向服务端发起请求时间
            baseCall("reqServerTime");
        }

        public void ReqJoinLobby() {
            baseCall("reqJoinLobby");
        }

        public void OnServerTime(double time) {
            global::ServerTime.SetTime(time);
            baseCall("reqJoin");
        }
	}
} 
