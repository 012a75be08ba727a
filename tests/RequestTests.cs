using System;
using System.IO;
using System.Threading;
using System.Xml;
using Belrelio.PowerEasy.API;
using Xunit;

namespace Backend.Tests
{
    public class RequestTests
    {
        public RequestTests()
        {
            StandIns.Context();
        }

        static string NewName()
        {
            // Gives "u" plus ten hex characters of a new GUID, which is unique enough that tests
            // never meet each other's users on the shared peers.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        static string Register(string name, string email = "")
        {
            // The password is always "pw", which the log-on tests rely on. The result is "true" or
            // the refusal message carried back from a peer.
            return Request.RegUser(name, "pw", "q", "a", email, "True Name", "1", "2000-01-01", "", "", "", "", "", "", "", "", "");
        }

        // the action posted through ApiData to one peer only; true when that peer accepts it
        static bool At(int peer, string action, string name)
        {
            ApiData data = new ApiData();
            data.Urls = new[] { StandIns.Urls[peer] };
            data.SpeItems[ApiData.Action, 1] = action;
            data.SpeItems[ApiData.UserName, 1] = name;
            data.PrepareXml(true);
            data.SendPost();
            // For checkname, true means the name is still free at that peer, so false means the
            // peer already holds it.
            return !data.FoundErr;
        }

        [Fact]
        public void RegUserRegistersAtEveryPeerAndCarriesARefusalBack()
        {
            string name = NewName();
            Assert.Equal("true", Register(name));
            Assert.False(At(0, "checkname", name));
            Assert.False(At(1, "checkname", name));
            // The second registration is refused, and the peer's own message comes back word for
            // word.
            Assert.Equal("user " + name + " exists", Register(name));
            Assert.False(At(0, "checkname", name));
        }

        [Fact]
        public void UpdateUserChangesThePassword()
        {
            string name = NewName();
            Register(name);
            Assert.Equal("true", Request.UpdateUser(name, "new", "", "", "", "", "Male", "", "", "", "", "", "", "", ""));
            Assert.Equal("true", Request.LogOn(name, "new", "1"));
            // The old password no longer works after the update.
            Assert.Equal("password is wrong", Request.LogOn(name, "pw", "1"));
        }

        [Fact]
        public void DeleteUsersDeletesAndRefusesAnEmptyName()
        {
            string name = NewName();
            Register(name);
            Assert.Equal("true", Request.DeleteUsers(name));
            // CheckName is true when the name is free, so after the delete no peer holds it.
            Assert.True(Request.CheckName(name, ""));
            Assert.Equal("user " + name + " does not exist", Request.DeleteUsers(name));
            // A name of two quotes gives "false" instead of a message from a peer.
            Assert.Equal("false", Request.DeleteUsers("''"));
        }

        [Fact]
        public void LockUserLocksAndUnlocksTheLogOn()
        {
            string name = NewName();
            Register(name);
            Assert.True(Request.LockUser(name, 1));
            Assert.Equal("user " + name + " is locked", Request.LogOn(name, "pw", "1"));
            Assert.True(Request.LockUser(name, 0));
            Assert.Equal("true", Request.LogOn(name, "pw", "1"));
        }

        [Fact]
        public void CheckNameAndCheckEmailFindTakenOnes()
        {
            string name = NewName();
            Assert.True(Request.CheckName(name, ""));
            Register(name, name + "@example.org");
            Assert.False(Request.CheckName(name, ""));
            Assert.False(Request.CheckEmail(NewName(), name + "@example.org"));
            Assert.True(Request.CheckEmail(name, name + "@example.org"));
            Assert.True(Request.CheckEmail(NewName(), "other@example.org"));
        }

        [Fact]
        public void LogOnChecksNameAndPassword()
        {
            string name = NewName();
            // The result is not a peer's "does not exist" text, so an empty name is turned away by
            // the library's own message.
            Assert.Equal("用户名不能为空", Request.LogOn("", "pw", "1"));
            Assert.Equal("user " + name + " does not exist", Request.LogOn(name, "pw", "1"));
            Register(name);
            Assert.Equal("true", Request.LogOn(name, "pw", "1"));
        }

        [Fact]
        public void RegLogOnAndLogOffGiveAScriptForEveryPeer()
        {
            // This is the same key Peer checks: characters 8 to 23 of the MD5 of the name followed
            // by ApiKey.
            string syskey = Common.MD5GB2312("张三" + new ApiData().ApiKey).Substring(8, 16);
            string tags = Request.RegLogOn("张三", "pw", "");
            // A fresh context after RegLogOn makes the page hold only what LogOff writes.
            StringWriter page = StandIns.Context();
            Request.LogOff("张三");
            foreach (string url in StandIns.Urls)
            {
                // The name travels as its GB2312 bytes, percent-encoded in lowercase hex. The
                // password travels as its MD5.
                Assert.Contains("src=\"" + url + "?syskey=" + syskey + "&username=%d5%c5%c8%fd&password="
                    + Common.MD5GB2312("pw") + "&savecookie=1\"", tags);
                Assert.Contains("src=\"" + url + "?syskey=" + syskey + "&username=%d5%c5%c8%fd\"", page.ToString());
            }
        }

        [Fact]
        public void ARefusalAtALaterPeerIsRolledBackAtTheEarlierOnes()
        {
            string name = NewName();
            Assert.True(At(1, "reguser", name));
            // Peer 0 accepts and peer 1 refuses, so the whole registration is refused. The check
            // that follows shows peer 0's copy was removed again.
            Assert.Equal("user " + name + " exists", Register(name));
            Assert.True(At(0, "checkname", name));

            // a refusal at the first peer stops there; only a registration is undone by deleting
            Assert.True(At(0, "reguser", name = NewName()));
            // Peer 0 refuses, so peer 1 is never asked, which the checkname at peer 1 confirms.
            Assert.Equal("user " + name + " exists", Register(name));
            Assert.True(At(1, "checkname", name));
            // Peer 0 holds the name with an empty password, so this refusal can only come from
            // peer 1, which does not have the name.
            Assert.Equal("user " + name + " does not exist", Request.LogOn(name, "", "1"));
            // The user that At put at peer 0 stays, because the failed registration deletes only
            // what it added itself.
            Assert.False(At(0, "checkname", name));

            // a peer that is down is a refusal too
            ApiData data = new ApiData();
            // The second URL is the peer this test treats as down.
            data.Urls = new[] { StandIns.Urls[0], "http://127.0.0.1:18083/api/" };
            data.SpeItems[ApiData.Action, 1] = "reguser";
            data.SpeItems[ApiData.UserName, 1] = name = NewName();
            data.PrepareXml(true);
            data.SendPost();
            Assert.StartsWith("用户服务目前不可用", data.ErrMsg);
            // Peer 0 accepted the registration before the failure, and that registration was
            // undone.
            Assert.True(At(0, "checkname", name));
        }

        /// <summary>
        /// If writing ends the response with a ThreadAbortException, ResetAbort cancels the abort
        /// so the test thread can go on.
        /// </summary>
        static void End(Action write)
        {
            try
            {
                write();
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
        }

        [Fact]
        public void AnswersAPeersRequest()
        {
            ApiData request = new ApiData();
            request.SpeItems[ApiData.Action, 1] = "checkname";
            request.SpeItems[ApiData.UserName, 1] = "bob";
            request.SpeItems[ApiData.Appid, 1] = "peer";
            request.PrepareXml(true);

            Assert.True(ApiData.IsAPiEnable());
            StringWriter page = StandIns.Context();
            ApiData answer = new ApiData();
            // The answering side parses exactly the XML a peer would post.
            answer.MyXmlDoc.LoadXml(request.MyXmlDoc.InnerXml);
            answer.PrepareData(true);
            Assert.Equal("bob", answer.SpeItems[ApiData.UserName, 1]);
            // A request built this way carries no status.
            Assert.Equal("", request.GetNodeText("status"));
            Assert.Equal("0", answer.SpeItems[ApiData.Status, 1]);
            Assert.Equal("操作已成功完成！", answer.SpeItems[ApiData.Message, 1]);
            answer.PrepareXml(false);
            // The written answer has to begin with the appid and a success status.
            End(answer.WriteXml);
            Assert.Contains("<root><appid>peer</appid><status>0</status>", page.ToString());

            page = StandIns.Context();
            answer.ErrMsg = "bob's <name> & mail";
            End(answer.WriteErrXml);
            XmlDocument error = new XmlDocument();
            error.LoadXml(page.ToString());
            // The message goes through the XML escaped and reads back unchanged.
            Assert.Equal("bob's <name> & mail", error.SelectSingleNode("root/body/message").InnerText);
            page = StandIns.Context();
            End(answer.WriteJs);
            Assert.StartsWith("document.write('bob\\u0027s \\u003cname\\u003e", page.ToString());

            // reading a peer's answer keeps the name that was sent
            answer.MyXmlDoc.LoadXml("<root><status>1</status></root>");
            // PrepareData(false) reads a peer's answer, and the user name set earlier stays in
            // place.
            answer.PrepareData(false);
            Assert.Equal("bob", answer.SpeItems[ApiData.UserName, 1]);
            Assert.Equal("1", answer.SpeItems[ApiData.Status, 1]);
        }
    }
}
