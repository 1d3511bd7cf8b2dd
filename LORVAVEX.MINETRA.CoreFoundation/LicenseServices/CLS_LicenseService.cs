using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.CoreFoundation.LicenseServices
{
    [ServiceContract(ConfigurationName = "LicenseService")]
    public interface ILicenseService
    {
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message Invoke(Message request);
    }

    /// <summary>The AuthSoapHd SOAP header: the caller's encrypted user and password.</summary>
    public class CLS_AuthSoapHd
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A project as the licence service answers it (EstuderDatabsase is spelt as the service has it).</summary>
    public class CLS_LicenseProjectInfo
    {
        public int Id { get; set; }
        public string EstuderDatabsase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordPassword { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string LicenseObjectId { get; set; }
    }

    /// <summary>
    /// Client of a licence web service (SOAP 1.1, AuthSoapHd header); its address is the appSettings key
    /// named after the service.
    /// </summary>
    public abstract class CLS_LicenseService<THd, TInfo> : ClientBase<ILicenseService> where THd : CLS_AuthSoapHd where TInfo : CLS_LicenseProjectInfo
    {
        public const string Ns = "http://tempuri.org/";

        protected CLS_LicenseService(string key) : base(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings[key])) { }

        public THd AuthSoapHdValue { get; set; }

        /// <summary>The licensed project of that id, or null when the service has none.</summary>
        public TInfo GetProject(int projectId)
        {
            XNamespace ns = Ns;
            Message request = Message.CreateMessage(MessageVersion.Soap11, Ns + "GetProject", new XElement(ns + "GetProject", new XElement(ns + "projectId", projectId)).CreateReader());
            if (AuthSoapHdValue != null)
                request.Headers.Add(new AuthHeader(new XElement(ns + "AuthSoapHd", new XElement(ns + "UserName", AuthSoapHdValue.UserName), new XElement(ns + "Password", AuthSoapHdValue.Password))));
            using (Message reply = Channel.Invoke(request))
            {
                if (reply.IsFault) throw new FaultException(MessageFault.CreateFault(reply, 65536), "GetProject");
                XmlDictionaryReader reader = reply.GetReaderAtBodyContents();
                reader.MoveToContent();
                XElement result = ((XElement)XNode.ReadFrom(reader)).Element(ns + "GetProjectResult");
                if (result == null || result.IsEmpty) return null;
                return (TInfo)new XmlSerializer(typeof(TInfo), null, new System.Type[0], new XmlRootAttribute("GetProjectResult") { Namespace = Ns }, Ns).Deserialize(result.CreateReader());
            }
        }

        private class AuthHeader : MessageHeader
        {
            private readonly XElement m_Header;
            public AuthHeader(XElement header) { m_Header = header; }
            public override string Name { get { return m_Header.Name.LocalName; } }
            public override string Namespace { get { return m_Header.Name.NamespaceName; } }
            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                foreach (XElement e in m_Header.Elements()) e.WriteTo(writer);
            }
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.ConsoftLicenseService
{
    public class AuthSoapHd : LicenseServices.CLS_AuthSoapHd { }
    public class CLS_ProjectInfo : LicenseServices.CLS_LicenseProjectInfo { }
    /// <summary>The CONSOFT licence service; address: appSettings "ConsoftLicenseService".</summary>
    public class Service : LicenseServices.CLS_LicenseService<AuthSoapHd, CLS_ProjectInfo> { public Service() : base("ConsoftLicenseService") { } }
}

namespace LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService
{
    public class AuthSoapHd : LicenseServices.CLS_AuthSoapHd { }
    public class CLS_ProjectInfo : LicenseServices.CLS_LicenseProjectInfo { }
    /// <summary>The MINETRA licence service; address: appSettings "MinetraLicenseService".</summary>
    public class Service : LicenseServices.CLS_LicenseService<AuthSoapHd, CLS_ProjectInfo> { public Service() : base("MinetraLicenseService") { } }
}
