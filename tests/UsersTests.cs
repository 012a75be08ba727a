using System;
using System.Data.SqlClient;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Belrelio.PowerEasy.API;
using Xunit;

namespace Backend.Tests
{
    public class UsersTests
    {
        public UsersTests()
        {
            StandIns.Context();
        }

        static void Store(string name, string realname)
        {
            // Each call opens its own connection and disposes it at the end.
            using (SqlConnection connection = new SqlConnection(StandIns.ConnectionString))
            using (SqlCommand command = new SqlCommand("insert into qp_username (username, realname) values (@username, @realname)", connection))
            {
                command.Parameters.AddWithValue("@username", name);
                command.Parameters.AddWithValue("@realname", realname);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void CheckNameFindsAStoredName()
        {
            Store("lisi", "李四");
            Assert.True(Users.CheckName("lisi"));
            Assert.False(Users.CheckName("wangwu"));
            // An empty name matches no row.
            Assert.False(Users.CheckName(""));

            // requests at the same time each get their own connection
            Exception failure = null;
            Thread[] threads = new Thread[8];
            for (int i = 0; i < threads.Length; i++)
                (threads[i] = new Thread(() =>
                {
                    try
                    {
                        for (int j = 0; j < 20; j++)
                            Assert.True(Users.CheckName("lisi"));
                    }
                    catch (Exception e)
                    {
                        // A failed assertion on a worker thread does not fail the test by itself.
                        // The last exception caught is kept here and checked after every thread
                        // has joined.
                        failure = e;
                    }
                })).Start();
            foreach (Thread thread in threads)
                thread.Join();
            Assert.Null(failure);
        }

        [Fact]
        public void LoginUserPutsAStoredUserInTheSession()
        {
            Store("zhangsan", "张三");
            // Without this container, Page.Session would find no session on the current context.
            // The 20 is the session timeout in minutes.
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("id",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies,
                SessionStateMode.InProc, false));
            Page page = new Page();
            // An unknown user gives false and puts nothing into the session.
            Assert.False(Users.LoginUser("nobody", page));
            Assert.Null(page.Session["userName"]);
            Assert.True(Users.LoginUser("zhangsan", page));
            Assert.Equal("zhangsan", page.Session["userName"]);
            Assert.Equal("张三", page.Session["realname"]);
            // The row was stored with only username and realname, yet identity still comes back as
            // "teacher".
            Assert.Equal("teacher", page.Session["identity"]);
        }
    }
}
