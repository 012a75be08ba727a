/*
 * Looks up users in the qp_username table through parameterized queries. The dbo property creates
 * a new SqlDbAccess on every access, so each query gets its own connection object. CheckName
 * reports whether the name exists. LoginUser also copies the first match's username and real name
 * into the page session and sets the session identity to "teacher".
 */
using System.Web;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;

namespace Belrelio.PowerEasy.API
{
    public class Users
    {
        //把数据放于一个类的方法封装起来，防止到处都是建立连接的语句
        static SqlDbAccess dbo { get { return new SqlDbAccess(); } }

       

        public Users()
	    {
	    }

        public static bool CheckName(string username)
        {
            bool result=false;
            
            // An empty name returns false without querying, and a null name throws at Length.
            if (username.Length == 0)
                return false;
            string strSqlStr = "select * from qp_username where username=@username";
            DataSet ds = dbo.GetDataSet(strSqlStr, new SqlParameter("@username", username));
            DataTable dt = ds.Tables[0];
            if (dt != null )
            {
                if (dt.Rows.Count > 0)
                    result=true;            
            }
            return result;
        }
        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="username"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static  bool LoginUser(string username, Page page )
        {
              bool result=false;

              if (username.Length == 0)
                  return false;
            string strSqlStr = "select * from qp_username where username=@username";
            DataSet myds=dbo.GetDataSet(strSqlStr, new SqlParameter("@username", username));
            DataTable dt = myds.Tables[0];
            if (dt != null )
            {
                if (dt.Rows.Count > 0)
                {
                    // When several rows match, only the first row's values are stored in the
                    // session.
                    page.Session["userName"] = dt.Rows[0]["Username"].ToString();
                    page.Session["realname"] = dt.Rows[0]["realname"].ToString();
                    page.Session["identity"] = "teacher";
                    result=true;            
                }
            }
            return result;
        }
    }
}
