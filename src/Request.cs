/*
 * Static entry points for user operations against the remote account API. Each sending method
 * builds a fresh ApiData, which rereads the config file, then writes values into column 1 of
 * SpeItems and computes a syskey. It calls PrepareXml(true) before SendPost, because SendPost
 * reads the username from the loaded template. It then turns FoundErr into a bool, or returns
 * either the error text or the string "true". LogOff and RegLogOn send nothing from the server;
 * instead they produce script tags pointing at the configured URLs, so the browser makes the
 * calls.
 */
using System;
using System.Web;


namespace Belrelio.PowerEasy.API
{
    public static class Request
    {

        /// <summary>
        /// Email的检测
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <param name="email">Email地址</param>
        /// <returns></returns>
        public static bool CheckEmail(string userName, string email)
        {
            // This returns true only when no error was recorded, meaning every non-empty URL
            // replied with status 0. The endpoint's message is discarded.
            ApiData Myxml = new ApiData();
            Myxml.SpeItems[ApiData.Action, 1] = "checkemail";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Email, 1] = email;
            // PrepareXml writes this syskey into the document, and SendPost then recomputes it
            // from the username found there. Both give the same value whenever the username was
            // written.
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// 用户名的检测
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <param name="email">Email地址</param>
        /// <returns></returns>
        public static bool CheckName(string userName, string email)
        {
            // This matches CheckEmail except for the "checkname" action. The email is still sent,
            // and a false result carries no message.
            ApiData Myxml = new ApiData();
            Myxml.SpeItems[ApiData.Action, 1] = "checkname";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Email, 1] = email;
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {

                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <returns></returns>
        public static string DeleteUsers(string userName)
        {
            // Single quotes are removed before the empty check, so a name of just "'" returns
            // "false". A null name throws at Replace.
            userName = userName.Replace("'","");
            if(string.IsNullOrEmpty(userName))
            {
                return "false";
            }
		    
            ApiData Myxml = new ApiData();
            Myxml.SpeItems[ApiData.Action, 1] = "delete";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            // The result is either the endpoint's message or the exception text. "delete" is not
            // "reguser", so endpoints that already deleted the user are not restored.
            if (Myxml.FoundErr)
            {
                return Myxml.ErrMsg;
            }
            return("true");
        }

        /// <summary>
        /// 锁定用户
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <param name="userstatus">用户状态</param>
        /// <returns></returns>
        public static bool LockUser(string userName, int userstatus)
        {
            ApiData Myxml = new ApiData();
            Myxml.SpeItems[ApiData.Action, 1] = "lock";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            // The status is sent as decimal text in the userstatus element; for example, 4 becomes
            // "4".
            Myxml.SpeItems[ApiData.Userstatus, 1] = userstatus.ToString(System.Globalization.CultureInfo.CurrentCulture);
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// 注销登陆
        /// </summary>
        /// <param name="userName"> 登陆名</param>
        public static void LogOff(string userName)
        {
            // Script tags are written into the current response, one for each entry in Urls,
            // carrying the syskey and the GB2312 URL-encoded username. The action keeps its empty
            // default, and an empty URL entry still yields a tag whose src starts with "?syskey=".
            ApiData Myxml = new ApiData ();
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8, 16);
            foreach (string url in Myxml.Urls)
            {
                HttpContext .Current .Response .Write ("<script type=\"text/javascript\" language=\"JavaScript\" src=\""+
                    url+"?syskey="+Myxml.SpeItems[ApiData.Syskey, 1]  +"&username="
                    + HttpUtility.UrlEncode(
                    userName, System.Text.Encoding.GetEncoding("GB2312")) + "\"></script>");
            }
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <param name="password">登陆密码</param>
        /// <param name="savecookie"> 保存Session</param>
        /// <returns></returns>
        public static string LogOn(string userName, string password, string savecookie)
        {
            // The empty-name message is returned where an endpoint error would be, so callers must
            // treat anything other than "true" as failure.
            userName = userName.Replace("'", "");
            if (string.IsNullOrEmpty(userName))
            {
                return "用户名不能为空";
            }
            ApiData Myxml = new ApiData();
            Myxml.SpeItems[ApiData.Action, 1] = "login";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Password, 1] = password;
            // savecookie is passed through as given. If it is empty, SetNodeText skips it and the
            // template's text is sent instead.
            Myxml.SpeItems[ApiData.Savecookie, 1] = savecookie;
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {
                return (Myxml.ErrMsg);
            }
            return "true";
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="userName">登陆名</param>
        /// <param name="password">登陆密码</param>
        /// <param name="loginday"> 保存Session</param>
        /// <returns></returns>
        public static string RegLogOn(string userName, string password, string loginday)
        {
            // The tags are concatenated and returned for the caller to output; LogOff, by
            // contrast, writes its tags directly to the response.
            ApiData Myxml = new ApiData();
            string strRes = "";
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            // The password goes out as Common.MD5GB2312's result, not as the plain text that LogOn
            // sends.
            Myxml.SpeItems[ApiData.Password, 1] = Common.MD5GB2312(password);
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8, 16);
            // A null or empty loginday becomes "1" and is sent as the savecookie parameter.
            if (string.IsNullOrEmpty(loginday))
            {
                loginday = "1";
            }
            // Only the username is URL-encoded; the syskey, the password value and loginday are
            // inserted as they are.
            foreach (string url in Myxml.Urls)
            {
                strRes = strRes + "<script type=\"text/javascript\" language=\"JavaScript\" src=\"" 
                    + url + "?syskey=" + Myxml.SpeItems[ApiData.Syskey, 1] + "&username=" 
                    + HttpUtility.UrlEncode(
                    Myxml.SpeItems[ApiData.UserName, 1],
                    System.Text.Encoding.GetEncoding("GB2312")) + "&password=" +Myxml.SpeItems[ApiData.Password, 1] 
                    + "&savecookie=" +loginday + "\"></script>";
            }
            return strRes;
        }



        /// <summary>
        /// 注册用户
        /// </summary>
        /// <param name="name">登陆名，必填</param>
        /// <param name="password">密码，必填</param>
        /// <param name="question">回答问题，必填</param>
        /// <param name="answer">回答问题的答案，必填</param>
        /// <param name="email">Email地址，必填</param>
        /// <param name="trueName">真实姓名，必填</param>
        /// <param name="sex">性别，必填</param>
        /// <param name="birthday">生日，必填。日期格式:yyyy-mm-dd</param>
        /// <param name="qq">QQ，必填</param>
        /// <param name="msn">MSN</param>
        /// <param name="mobile">手机，必填</param>
        /// <param name="officePhone">住宅电话</param>
        /// <param name="province">省份</param>
        /// <param name="city">市区</param>
        /// <param name="address">地址，必填</param>
        /// <param name="zipCode">邮政编码</param>
        /// <param name="homePage">个人主页，必填</param>
        /// <returns></returns>
        public static string RegUser(string name, string password, string question,
                                    string answer, string email, string trueName,
                                    string sex, string birthday, string qq,
                                    string msn, string mobile, string officePhone,
                                    string province,string city, string address,
                                    string zipCode, string homePage)
        {
            ApiData Myxml = new ApiData();
            // The "reguser" action makes SendPost send delete requests to the endpoints that
            // already accepted the user when a later endpoint fails.
            Myxml.SpeItems[ApiData.Action, 1] = "reguser";
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(name + Myxml.ApiKey).Substring(8,16);
            Myxml.SpeItems[ApiData.UserName, 1] = name;
            Myxml.SpeItems[ApiData.Password, 1] = password;
            Myxml.SpeItems[ApiData.Question, 1] = question;
            Myxml.SpeItems[ApiData.Answer, 1] = answer;
            Myxml.SpeItems[ApiData.Email, 1] = email;
            Myxml.SpeItems[ApiData.Userstatus, 1] = "0";
            // DateTime.Now is formatted in the server's current culture, so the join time's text
            // depends on culture settings.
            Myxml.SpeItems[ApiData.Jointime, 1] = DateTime.Now.ToString();
            Myxml.SpeItems[ApiData.Userip, 1] = Common.GetIP();
            Myxml.SpeItems[ApiData.Truename, 1] = trueName;
            // The sex text goes through ExchangeGender into the Sex element: "1" stays "1", "0"
            // becomes "2", and anything else becomes "0".
            Myxml.SpeItems[ApiData.Sex, 1] = ApiData.ExchangeGender(sex).ToString(System.Globalization.CultureInfo.CurrentCulture);
            Myxml.SpeItems[ApiData.Birthday, 1] = birthday;
            Myxml.SpeItems[ApiData.QQ, 1] = qq;
            Myxml.SpeItems[ApiData.Msn, 1] = msn;
            Myxml.SpeItems[ApiData.Mobile, 1] = mobile;
            Myxml.SpeItems[ApiData.Telephone, 1] = officePhone;
            Myxml.SpeItems[ApiData.Province, 1] = province;
            Myxml.SpeItems[ApiData.City, 1] = city;
            Myxml.SpeItems[ApiData.Address, 1] = address;
            Myxml.SpeItems[ApiData.Zipcode, 1] = zipCode;
            Myxml.SpeItems[ApiData.Homepage, 1] = homePage;

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {

                return Myxml.ErrMsg;
            }
            else
            {

                return ("true");
            }
        }


       /// <summary>
        /// 更新用户信息
        /// </summary>
        public static string UpdateUser(string userName, string password, string email,
                                string question, string answer, string truename, string sex,
                                string birthday, string qq, string msn, string mobile,
                                string telephone, string address,
                                string zipcode, string homepage)
        {

            ApiData Myxml = new ApiData();
            // The "update" action is never rolled back, so a failure partway leaves the earlier
            // endpoints updated.
            Myxml.SpeItems[ApiData.Action, 1] = "update";
            Myxml.SpeItems[ApiData.Syskey, 1] = Common.MD5GB2312(userName + Myxml.ApiKey).Substring(8,16);
            Myxml.SpeItems[ApiData.UserName, 1] = userName;
            Myxml.SpeItems[ApiData.Password, 1] = password;
            Myxml.SpeItems[ApiData.Question, 1] = question;
            Myxml.SpeItems[ApiData.Answer, 1] = answer;
            Myxml.SpeItems[ApiData.Email, 1] = email;
            // Every update resets the status to "0" and sends the current time and IP as join time
            // and user IP, as registration does.
            Myxml.SpeItems[ApiData.Userstatus, 1] = "0";
            Myxml.SpeItems[ApiData.Jointime, 1] = DateTime.Now.ToString();
            Myxml.SpeItems[ApiData.Userip, 1] = Common.GetIP();
            Myxml.SpeItems[ApiData.Truename, 1] = truename;
            // Unlike RegUser, this fills the Gender element through GenderToDV: "Female" gives "0"
            // and any other value gives "1".
            Myxml.SpeItems[ApiData.Gender, 1] = ApiData.GenderToDV(sex).ToString(System.Globalization.CultureInfo.CurrentCulture);
            Myxml.SpeItems[ApiData.Birthday, 1] = birthday;
            Myxml.SpeItems[ApiData.QQ, 1] = qq;
            Myxml.SpeItems[ApiData.Msn, 1] = msn;
            Myxml.SpeItems[ApiData.Mobile, 1] = mobile;
            Myxml.SpeItems[ApiData.Telephone, 1] = telephone;
            Myxml.SpeItems[ApiData.Address, 1] = address;
            Myxml.SpeItems[ApiData.Zipcode, 1] = zipcode;
            Myxml.SpeItems[ApiData.Homepage, 1] = homepage;
      

            Myxml.PrepareXml(true);
            Myxml.SendPost();
            if (Myxml.FoundErr == true)
            {

                return Myxml.ErrMsg;
            }
            else
            {
                return ("true");
            }
        }
    }
}
