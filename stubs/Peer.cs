// Stand-in for a peer site: not a real peer, a small HTTP server on one URL of the API settings that keeps
// its own users in memory, checks each posted syskey and does each action the library posts for real.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
    public class Peer
    {
        class User { public string Password, Email, Status = "0"; }

        static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly HttpListener listener = new HttpListener();
        readonly string key;

        public Peer(string url, string key)
        {
            this.key = key;
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string message;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(context.Request.InputStream);
                    message = Answer(doc.DocumentElement);
                }
                catch (XmlException e)
                {
                    message = e.Message;
                }
                byte[] body = Gb2312.GetBytes("<?xml version=\"1.0\" encoding=\"gb2312\"?><root><appid>peer</appid><status>"
                    + (message == null ? "0" : "1") + "</status><body><message>" + SecurityElement.Escape(message ?? "ok")
                    + "</message></body></root>");
                context.Response.ContentType = "text/xml; charset=gb2312";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        static string Text(XmlElement root, string name)
        {
            XmlNode node = root.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }

        // null when the action is done, else the reason it is refused
        string Answer(XmlElement root)
        {
            string name = Text(root, "username"), password = Text(root, "password"), email = Text(root, "email");
            string hash;
            using (MD5 md5 = MD5.Create())
                hash = BitConverter.ToString(md5.ComputeHash(Gb2312.GetBytes(name + key))).Replace("-", "").ToLowerInvariant();
            if (Text(root, "syskey") != hash.Substring(8, 16))
                return "syskey is wrong";
            lock (users)
            {
                User user;
                users.TryGetValue(name, out user);
                string action = Text(root, "action");
                if (user == null && action != "reguser" && action != "checkname" && action != "checkemail")
                    return "user " + name + " does not exist";
                switch (action)
                {
                    case "reguser":
                        if (user != null)
                            return "user " + name + " exists";
                        users[name] = new User { Password = password, Email = email };
                        return null;
                    case "update":
                        if (password != "") user.Password = password;
                        if (email != "") user.Email = email;
                        return null;
                    case "delete":
                        users.Remove(name);
                        return null;
                    case "lock":
                        user.Status = Text(root, "userstatus");
                        return null;
                    case "login":
                        if (user.Status != "0")
                            return "user " + name + " is locked";
                        return user.Password == password ? null : "password is wrong";
                    case "checkname":
                        return user == null ? null : "user " + name + " exists";
                    case "checkemail":
                        foreach (KeyValuePair<string, User> other in users)
                            if (other.Key != name && other.Value.Email == email)
                                return "e-mail " + email + " is taken";
                        return null;
                }
                return "unknown action " + action;
            }
        }
    }
}
