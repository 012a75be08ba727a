/*
 * Builds, sends and answers XML messages for a user-account API that pushes one operation to
 * several remote endpoints. A 32-row table, m_sPE_Items, pairs each element name with its value.
 * Callers fill the values through SpeItems, PrepareXml loads a request or response template and
 * copies the non-empty values into it, and SendPost signs the document with a syskey and POSTs it
 * to each configured URL in turn. The constructor reads an enable flag, a key, a timeout and a
 * '|'-separated URL list from the APISettings section of the API config file. Most failures while
 * loading the template or posting are recorded in m_FoundErr and m_ErrMsg for the caller to check,
 * and the Write methods put the result or the error into the current HTTP response.
 */
using System;      
using System.Net ;       
using System.IO ;
using System.Xml;      
using System.Text;  
using System.Web;   
using System.Security.Cryptography;  
using System.Globalization ;    
      
namespace Belrelio.PowerEasy.API      
{      
     /// <summary>
     /// One instance carries the state of a single message, from filling the table through sending
     /// and writing the reply, so each operation is expected to use a fresh instance.
     /// </summary>
     public class ApiData    
    {      

         /// <summary>
         /// These are filled by the constructor from the config file. m_API_Enable is lowercased,
         /// the others keep their raw text, and m_API_Timeout must parse as an int when SendPost
         /// runs.
         /// </summary>
         private string m_API_Enable ;
         private string m_API_Key ;
         private string m_API_Timeout ;
         private string m_API_Urls ;
         /// <summary>
         /// PrepareXml and SendPost only ever set this to true. Within this class only the FoundErr
         /// setter can set it back to false.
         /// </summary>
         private bool   m_FoundErr ;
         /// <summary>
         /// This is the result of splitting m_API_Urls on '|'. A trailing '|' yields an empty last
         /// entry, which SendPost skips.
         /// </summary>
         private string[] m_Urls ;
         private string  m_ErrMsg = "" ;
         /// <summary>
         /// The template document stays empty until PrepareXml loads it. GetNodeText, IsNode and
         /// SetNodeText read its DocumentElement, so they need a loaded document.
         /// </summary>
         private XmlDocument m_sMyXmlDoc = new XmlDocument ();
         /// <summary>
         /// Rows are indexed by the constants below. Column 0 holds the XML element name and column
         /// 1 holds the value to send or the value read back.
         /// </summary>
         private string[,] m_sPE_Items = new string[32, 2];

         #region 定义数组索引常量
         /// <summary>
         /// The row indexes 0 to 31 fill all 32 rows of m_sPE_Items. Gender (12) and Sex (31) are
         /// separate rows with separate element names.
         /// </summary>
         public const int Appid = 0;
         public const int Action = 1;
         public const int Syskey = 2;
         public const int Status = 3;
         public const int Message = 4;
         public const int UserName = 5;
         public const int Password = 6;
         public const int Email = 7;
         public const int Question = 8;
         public const int Answer = 9;
         public const int Savecookie = 10;
         public const int Truename = 11;
         public const int Gender = 12;
         public const int Birthday = 13;
         public const int QQ = 14;
         public const int Msn = 15;
         public const int Mobile = 16;
         public const int Telephone = 17;
         public const int Address = 18;
         public const int Zipcode = 19;
         public const int Homepage = 20;
         public const int Userip = 21;
         public const int Jointime = 22;
         public const int Experience = 23;
         public const int Ticket = 24;
         public const int Valuation = 25;
         public const int Balance = 26;
         public const int Posts = 27;
         public const int Userstatus = 28;
         public const int Province=29;
         public const int City=30;
         public const int Sex=31;
         #endregion

         
  
         /// <summary>
         /// These are the template paths: RequestXml is loaded by PrepareXml(true) and ResponseXml
         /// by PrepareXml(false).
         /// </summary>
         private 	String RequestXml = Common.ConfigRequestFile;
         private   String ResponseXml = Common.ConfigResponseFile;

         /// <summary>
         /// 构造函数
         /// </summary>
    	public ApiData()      
		{
            #region 默认XML参数列表
            // The names must match child elements of the template's root, because every lookup is
            // an XPath evaluated relative to DocumentElement.
            m_sPE_Items[Appid, 0] = "appid";
            m_sPE_Items[Action, 0] = "action";
            m_sPE_Items[Syskey, 0] = "syskey";
            m_sPE_Items[Status, 0] = "status";
            m_sPE_Items[Message, 0] = "message";
            m_sPE_Items[UserName, 0] = "username";
            m_sPE_Items[Password, 0] = "password";
            m_sPE_Items[Email, 0] = "email";
            m_sPE_Items[Question, 0] = "question";
            m_sPE_Items[Answer, 0] = "answer";
            m_sPE_Items[Savecookie, 0] = "savecookie";
            m_sPE_Items[Truename, 0] = "truename";
            m_sPE_Items[Gender, 0] = "gender";
            m_sPE_Items[Birthday, 0] = "birthday";
            m_sPE_Items[QQ, 0] = "qq";
            m_sPE_Items[Msn, 0] = "msn";
            m_sPE_Items[Mobile, 0] = "mobile";
            m_sPE_Items[Telephone, 0] = "telephone";
            m_sPE_Items[Address, 0] = "address";
            m_sPE_Items[Zipcode, 0] = "zipcode";
            m_sPE_Items[Homepage, 0] = "homepage";
            m_sPE_Items[Userip, 0] = "userip";
            m_sPE_Items[Jointime, 0] = "jointime";
            m_sPE_Items[Experience, 0] = "experience";
            m_sPE_Items[Ticket, 0] = "ticket";
            m_sPE_Items[Valuation, 0] = "valuation";
            m_sPE_Items[Balance, 0] = "balance";
            m_sPE_Items[Posts, 0] = "posts";
            m_sPE_Items[Userstatus, 0] = "userstatus";
            m_sPE_Items[Province, 0] = "province";
            m_sPE_Items[City, 0] = "city";
            m_sPE_Items[Sex, 0] = "sex";
            #endregion

            #region 默认XML参数数据
            // A status of "0" is also the value SendPost treats as success in a reply. Empty
            // defaults leave the template's text untouched, because SetNodeText ignores empty
            // text.
            m_sPE_Items[Appid, 1] = "powereasy";
            m_sPE_Items[Action, 1] = "";
            m_sPE_Items[Syskey, 1] = "";
            m_sPE_Items[Status, 1] = "0";
            m_sPE_Items[Message, 1] = "操作已成功完成！";
            m_sPE_Items[UserName, 1] = "";
            m_sPE_Items[Password, 1] = "";
            m_sPE_Items[Email, 1] = "";
            m_sPE_Items[Question, 1] = "";
            m_sPE_Items[Answer, 1] = "";
            m_sPE_Items[Savecookie, 1] = "";
            m_sPE_Items[Truename, 1] = "";
            m_sPE_Items[Gender, 1] = "";
            m_sPE_Items[Birthday, 1] = "";
            m_sPE_Items[QQ, 1] = "";
            m_sPE_Items[Msn, 1] = "";
            m_sPE_Items[Mobile, 1] = "";
            m_sPE_Items[Telephone, 1] = "";
            m_sPE_Items[Address, 1] = "";
            m_sPE_Items[Zipcode, 1] = "";
            m_sPE_Items[Homepage, 1] = "";
            m_sPE_Items[Userip, 1] = "";
            m_sPE_Items[Jointime, 1] = "";
            m_sPE_Items[Experience, 1] = "";
            m_sPE_Items[Ticket, 1] = "";
            m_sPE_Items[Valuation, 1] = "";
            m_sPE_Items[Balance, 1] = "";
            m_sPE_Items[Posts, 1] = "";
            m_sPE_Items[Userstatus, 1] = "";
            m_sPE_Items[Province, 1] = "";
            m_sPE_Items[City, 1] = "";
            m_sPE_Items[Sex, 1] = "";
            #endregion

            // GetNode reloads the config file. The four settings are taken by position, children 0
            // to 3, and each reads the text of its second child node, so a missing child makes
            // these lines throw a NullReferenceException.
            XmlNodeList xnlAPIsetting = GetNode().ChildNodes;

            m_API_Enable = xnlAPIsetting.Item(0).ChildNodes[1].InnerText.ToLower(CultureInfo.CurrentCulture);
            m_API_Key = xnlAPIsetting.Item(1).ChildNodes[1].InnerText;
            m_API_Timeout = xnlAPIsetting.Item(2).ChildNodes[1].InnerText;
            m_API_Urls = xnlAPIsetting.Item(3).ChildNodes[1].InnerText;
                
            m_Urls = m_API_Urls.Split('|');

		}
    	
    	
        /// <summary>
         /// 转换性别
        /// </summary>
        /// <param name="iSex">数据库中的数据</param>
         /// <returns>如果值为 1，返回 1；否则如果值为 0，返回 2；否则返回 0。</returns>
        public static int ExchangeGender(string iSex)
        {
            // The values are compared as strings: "1" gives 1 and "0" gives 2, while "2" or "01"
            // give 0. Both non-zero returns also require Common.IsNumber to accept the input.
            if (!String.IsNullOrEmpty(iSex))
                if (Common.IsNumber(iSex))
                {
                    if (iSex == "1")
                    {
                        return 1;
                    }
                    if (iSex == "0")
                    {
                        return 2;
                    }
                }
            return 0;
        }



        /// <summary>
        /// 转换用户的状态信息
        /// </summary>
        /// <param name="status">数据库中的数据</param>
        /// <returns>如果值为 1、2、4 或 8，返回该值；否则返回 0（正常）</returns>
        public static int ExchangStatus(string status)
        {
            // Only the exact strings "1", "2", "4" and "8" pass through. Inputs such as "3", "16"
            // or "04" become 0.
            if (!String.IsNullOrEmpty(status))
                if (Common.IsNumber(status))
                {
                    if (status == "1")
                    {
                        return 1;
                    }
                    if (status == "2")
                    {
                        return 2;
                    }
                    if (status == "4")
                    {
                        return 4;
                    }
                    if (status == "8")
                    {
                        return 8;
                    }
                }
            return 0;
        }


        /// <summary>
        /// 性别转化数据库
        /// </summary>
        /// <param name="sex">性别</param>
        /// <returns></returns>
        public static int GenderToDV(string sex)
        {
            // Only "Female" (case-sensitive) gives 0. "Male", "female", null and every other value
            // give 1.
            switch (sex)
            {
                case "Female":
                    return 0;
                case "Male":
                    return 1;
                default:
                    return 1;
            }
        }

        /// <summary>
         /// 获取APi参数
        /// </summary>
         /// <returns></returns>
        static XmlNode GetNode()      
        {
            // The config file is loaded again on every call, so the constructor and IsAPiEnable
            // each read it fresh.
            XmlDocument     m_sApiConfigXML;       
            m_sApiConfigXML = new XmlDocument();      
            try      
            {
                m_sApiConfigXML .Load (Common .ConfigAPIFile );   
 
            }      
            catch(XmlException Excep)      
            {      
                throw Excep;
            }
            // The path is relative to the document node, so the root element must be named Config.
            XmlNode objNode = m_sApiConfigXML.SelectSingleNode("Config/APISettings");      
            if (objNode== null)      
            {      
                throw (new Exception("Config配置文件不存在APISettings节"));      
            }   
            return objNode ;
      
        }      

        /// <summary>
        /// 获取节点的文本
        /// </summary>
        /// <param name="strNodeName"></param>
        /// <returns></returns>
        public string GetNodeText(string strNodeName)      
        {      
            // strNodeName is an XPath evaluated against the root element, and only the first match
            // is read. A missing node and an empty name both give "", so a caller cannot tell an
            // absent element from an empty one.
            if(!string.IsNullOrEmpty(strNodeName) && IsNode(strNodeName) )      
            {      
                return m_sMyXmlDoc.DocumentElement.SelectSingleNode(strNodeName).InnerText;      
            }      
            else     
            {      
                return "";      
            }      
        }      



        /// <summary>
        /// 判断是否启用
        /// </summary>
        /// <returns></returns>
        public static bool IsAPiEnable()
        {
            // The constructor reads the setting's second child node, but this reads a child
            // element named Value of the first setting. If Value is absent the indexer returns
            // null and this line throws.
            return GetNode().ChildNodes.Item(0)["Value"].InnerText.ToLower(CultureInfo.CurrentCulture) =="true";
        }

        //判断是否存在该节点
        public bool IsNode(string strNodeName)      
        {      
            if(string.IsNullOrEmpty(strNodeName))      
            {      
                return false;      
            }      
            else if(m_sMyXmlDoc.DocumentElement.SelectSingleNode(strNodeName) ==null)      
            {      
                return false;      
            }      
            else      
            {      
                return true;      
            }      
        }      



        /// <summary>
        /// 从XML取得数据
        /// </summary>
        /// <param name="vIsQuest"></param>
        public void PrepareData(bool vIsQuest)      
        {      
            // This is the reverse of PrepareXml's copy: it reads each row's element text from the
            // loaded document into column 1. Request mode skips Status and Message, and response
            // mode skips Syskey, UserName and Password, keeping their in-memory values. A row
            // whose element is missing becomes "".
            for(int I = 0; I <m_sPE_Items.GetLength(0); I++)      
            
            {      
                if(vIsQuest)
                {
                    if(I !=Status &&I !=Message)
                    {
                        m_sPE_Items[I, 1] =GetNodeText (m_sPE_Items[I, 0]);
                    }
                }
                else
                {
                    if(I !=Syskey && I !=UserName && I !=Password)
                    {
                        m_sPE_Items[I, 1] =GetNodeText (m_sPE_Items[I, 0]);
                    }
                }
            }
        }      

          /// <summary>
        /// 读取XML模板文件
        /// </summary>
        /// <param name="vIsQuest"></param>
        public void PrepareXml(bool vIsQuest)      
        {      
            String XmlFile ;      
            // true selects the request template and false selects the response template.
            if (vIsQuest)      
            {      
                XmlFile= RequestXml;      
            }      
            else      
            {      
                XmlFile= ResponseXml;      
            }      
              
            try      
            {      
                // Loading replaces whatever the document held before. Only XmlException is caught
                // here, so a missing file raises an IO exception that propagates to the caller.
                m_sMyXmlDoc.Load(XmlFile) ;      
            }      
            catch(XmlException  Excep)      
            {      
                m_FoundErr =true;      
                m_ErrMsg="加载XML模版文件出错！"+ Excep.Message.ToString(CultureInfo.CurrentCulture);      
                // With a malformed template the method stops before copying any values and leaves
                // m_FoundErr set for the caller.
                return;      
            }    
            
            // Request mode skips Status and Message, and response mode skips Action, Syskey and
            // UserName, so the template's own text stays for those rows. A row set to "" also
            // keeps the template's text, because SetNodeText ignores empty values.
            for(int I = 0; I <m_sPE_Items.GetLength(0); I++)      
            {      
		        if(vIsQuest)      
                {      
                    if(I !=Status &&I !=Message)      
                    {      
                        SetNodeText(m_sPE_Items[I, 0], m_sPE_Items[I, 1]);      
                    }      
                }      
                else      
                {      
                    if(I !=Action && I !=Syskey && I !=UserName)      
                    {      
                        SetNodeText(m_sPE_Items[I, 0], m_sPE_Items[I, 1]);      
                    }      
                }      
            }      
        }      
        
        /// <summary>
        /// 回滚功能
        /// </summary>
        /// <param name="index"></param>
        public void RollbackUser(int index)      
        {      
            // index is the number of endpoints that had already accepted the message, and they are
            // undone in reverse order. For example, a failure at m_Urls[2] calls RollbackUser(2),
            // which posts to m_Urls[1] and then to m_Urls[0].
            index--;      
            while(index>=0)      
            {      
                // The action is rewritten in place, so the same document, with the same username
                // and syskey, is resent as a delete.
                SetNodeText("action", "delete");      
			    
                Uri objURI = new System.Uri(m_Urls[index]);      
                WebRequest myRequest = WebRequest.Create(objURI);      
                myRequest.Method = "POST";      
                // This loop sets no timeout or credentials and catches no exception, so a failing
                // delete request throws out through SendPost.
                Byte[] oByteArray = Encoding.Default.GetBytes(m_sMyXmlDoc.InnerXml);      
                Stream newStream = myRequest.GetRequestStream();      
                newStream.Write(oByteArray, 0, oByteArray.Length);      
                newStream.Close();      
                myRequest.GetResponse().Close();      
                index--;      
            }      
        }      

        /// <summary>
        /// 发送参数
        /// </summary>
        public void SendPost()      
        {      
            int i=0;      
            XmlDocument responseDoc=new XmlDocument();      
            
            // The username is read back from the document rather than from the table. The syskey
            // therefore matches what PrepareXml actually wrote, including the template's text when
            // the table value was empty.
            m_sPE_Items[UserName, 1] =GetNodeText(m_sPE_Items[UserName, 0]);      
            // The syskey is the 16 characters at positions 8 to 23 of Common.MD5GB2312(username +
            // ApiKey); that result must be at least 24 characters long or Substring throws. Any
            // Syskey a caller set earlier is overwritten here.
            m_sPE_Items[Syskey, 1] =Common.MD5GB2312(m_sPE_Items[UserName, 1] +ApiKey).Substring(8,16);      
            SetNodeText(m_sPE_Items[Syskey, 0],m_sPE_Items[Syskey, 1]);      
            // URLs are tried in config order, and once one fails the later URLs are not contacted.
            for(i=0;i<m_Urls.GetLength(0);i++)      
            {      
                // Empty entries, such as the one after a trailing '|', are skipped.
                if(!string.IsNullOrEmpty(m_Urls[i]))      
                {      
                    // 请求      
                    Uri oUrl = new System.Uri(m_Urls[i]);      
                    WebRequest myRequest = WebRequest.Create(oUrl);      
                    myRequest.Method = "POST";      
                    myRequest.Credentials =CredentialCache.DefaultCredentials;      
                    // WebRequest.Timeout is in milliseconds. A non-integer setting throws here,
                    // outside the try, and the exception escapes SendPost.
                    myRequest.Timeout =int.Parse (m_API_Timeout,CultureInfo.CurrentCulture);      
                    // The body is encoded with Encoding.Default, while the reply is decoded as
                    // gb2312.
                    Byte[] oByteArray = Encoding.Default.GetBytes(m_sMyXmlDoc.InnerXml);      
                    try      
                    {      
                        using (Stream newStream = myRequest.GetRequestStream())      
                        {      
                                newStream.Write(oByteArray, 0, oByteArray.Length);      
                        }      
                        // 处理请求返回值      
                        WebResponse myResponse = myRequest.GetResponse();      
                        string outputString =new StreamReader(myResponse.GetResponseStream(),Encoding.GetEncoding("gb2312")).ReadToEnd();      
                        myResponse.Close();
                        // responseDoc is reused for every URL, and LoadXml replaces its contents
                        // each time.
                        responseDoc.LoadXml(outputString);      
                        // The reply must contain status and body/message under its root. If either
                        // is missing, the resulting NullReferenceException is caught below and
                        // reported with the catch's message.
                        string returnStatus =responseDoc.DocumentElement.SelectSingleNode("status").InnerText;      
                        string returnMessage =responseDoc.DocumentElement.SelectSingleNode("body/message").InnerText;      
                        // Any status other than "0" counts as failure, and the endpoint's own
                        // message becomes m_ErrMsg.
                        if(returnStatus !="0")      
                        {      
                            m_FoundErr =true;      
                            m_ErrMsg = returnMessage;      
                        }      
                    }      
                    catch(Exception ex)      
                    {      
                        m_FoundErr =true;      
                        m_ErrMsg = "用户服务目前不可用"+ex.Message.ToString (CultureInfo.CurrentCulture);      
                    }    //end of reponse      
                }      
                // m_FoundErr is not cleared at the start of SendPost, so an error left by
                // PrepareXml also ends the loop after the first URL.
                if(m_FoundErr)      
                {      
                    // Only registrations are rolled back, and i is the number of endpoints before
                    // the failing one. For any other action, earlier endpoints keep the change.
                    if(GetNodeText("action") =="reguser")
                        RollbackUser(i);      
                    return;      
                }      
            }      
        }      
        
        public void SetNodeText(string strNodeName, string strNodeText)      
        {      
            // Names are lowercased to match the lowercase element names, and a null name throws
            // here before the empty check. Empty text is ignored rather than written, so this
            // method cannot clear a node.
            strNodeName =strNodeName.ToLower (CultureInfo.CurrentCulture);      
            if(!string.IsNullOrEmpty(strNodeName) && !string.IsNullOrEmpty(strNodeText) && IsNode(strNodeName))      
            {      
                m_sMyXmlDoc.DocumentElement.SelectSingleNode(strNodeName).InnerText =strNodeText;      
            }      
        }      

        /// <summary>
        /// 输出错误的xml代码
        /// </summary>
        
        public void WriteErrXml()      
        {      
            // Any buffered output is discarded, then a fixed gb2312 reply with status 1 is
            // written. Response.End stops the request, so nothing after this call runs.
            HttpContext.Current .Response.Clear();      
            HttpContext.Current .Response .Buffer=true;      
            HttpContext.Current .Response .Charset ="gb2312";      
            HttpContext.Current .Response .AddHeader ("contenttype","text/xml; charset=gb2312");      
            HttpContext.Current .Response .ContentEncoding=Encoding .GetEncoding ("gb2312");       
            HttpContext.Current .Response .ContentType="text/xml; charset=gb2312";      
            HttpContext.Current.Response.Write("<?xml version=\"1.0\" encoding=\"gb2312\"?>");      
            // SecurityElement.Escape replaces <, >, &, quotes and apostrophes in the message
            // before it goes inside the message element.
            HttpContext.Current.Response.Write("<root><appid>powereasy</appid><status>1</status><body><message>" +System.Security.SecurityElement.Escape(m_ErrMsg) + "</message></body></root>");      
            HttpContext.Current .Response.End();       
        }      

        /// <summary>
        /// 写js代码
        /// </summary>
        public void WriteJs()      
        {      
            // The headers are the same as in the XML writers, but the body is a document.write
            // call. JavaScriptStringEncode escapes quotes and control characters so the message
            // stays inside the single-quoted string.
            HttpContext.Current .Response.Clear();      
            HttpContext.Current .Response .Buffer=true;      
            HttpContext.Current .Response .Charset ="gb2312";      
            HttpContext.Current .Response .AddHeader ("contenttype","text/xml; charset=gb2312");      
            HttpContext.Current .Response .ContentEncoding=Encoding .GetEncoding ("gb2312");       
            HttpContext.Current .Response .ContentType="text/xml; charset=gb2312";      
            HttpContext.Current.Response.Write("document.write('");      
            HttpContext.Current.Response.Write(HttpUtility.JavaScriptStringEncode(m_ErrMsg));      
            HttpContext.Current.Response.Write("');");      
            HttpContext.Current .Response.End();       
        }      

        /// <summary>
        /// 输出XML
        /// </summary>
        public void WriteXml()      
        {      
            // The document text is sent exactly as PrepareXml left it, after the same buffer reset
            // and gb2312 headers as the other writers.
            HttpContext.Current .Response.Clear();      
            HttpContext.Current .Response .Buffer=true;      
            HttpContext.Current .Response .Charset ="gb2312";      
            HttpContext.Current .Response .AddHeader ("contenttype","text/xml; charset=gb2312");      
            HttpContext.Current .Response .ContentEncoding=Encoding .GetEncoding ("gb2312");       
            HttpContext.Current .Response .ContentType="text/xml; charset=gb2312";      
                  
            HttpContext.Current.Response.Write(m_sMyXmlDoc.InnerXml);      
            HttpContext.Current .Response.End();       
        }      

        #region 属性

        /// <summary>
        /// Setting ApiUrls after construction does not re-split m_Urls, because ApiUrls and Urls
        /// are independent.
        /// </summary>
        public String ApiEnable      
        {      
            get{return m_API_Enable;}      
            set{m_API_Enable =value ;}      
        }      

        /// <summary>
        /// ApiKey is appended to the username to form the syskey, both in SendPost and in Request.
        /// </summary>
        public String ApiKey      
        {      
            get{return m_API_Key;}      
            set{m_API_Key =value ;}      
        }      

        public String ApiTimeout      
        {      
            get{return m_API_Timeout;}      
            set{m_API_Timeout =value ;}      
        }      

        public String ApiUrls      
        {      
            get{return m_API_Urls;}      
            set{m_API_Urls =value ;}      
        }      

        public string ErrMsg      
        {      
            get{return m_ErrMsg;}      
            set{m_ErrMsg =value ;}      
        }      

        /// <summary>
        /// Within this class, this setter is the only way to clear the error flag.
        /// </summary>
        public bool FoundErr      
        {      
            get{return m_FoundErr;}      
            set{m_FoundErr =value ;}      
        }      

        public XmlDocument MyXmlDoc      
        {      
            get{return m_sMyXmlDoc;}      
            set{m_sMyXmlDoc =value ;}      
        }      

        /// <summary>
        /// This returns the live array, not a copy. Request writes values straight into column 1
        /// before calling PrepareXml.
        /// </summary>
        public string[,] SpeItems      
        {      
            get{return m_sPE_Items;}      
            set{m_sPE_Items =value ;}      
        }      

        public string[] Urls      
        {      
            get{return m_Urls;}      
            set{m_Urls =value ;}      
        }      
        #endregion 属性      
    }
}      
