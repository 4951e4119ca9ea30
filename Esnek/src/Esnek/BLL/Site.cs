/*
 * Holds one site's identity, paths, SMTP settings and a pair of name-keyed property dictionaries,
 * and sends mail through the stored SMTP settings. Construction creates empty dictionaries and
 * then seeds the SMTP fields from application configuration, so any later assignment through the
 * properties overrides those defaults. SendMailMessage reads the five SMTP fields at call time to
 * build a new client for each message.
 */
using System;
using System.Collections.Generic;
using SubSonic;
using System.Web;

namespace Esnek.BLL
{
    public partial class Site : IObjectType
    {
        #region Private objects

        /// <summary>
        /// Both dictionaries are keyed by property name and start empty in the constructor. Their
        /// setters can replace either one wholesale.
        /// </summary>
        Dictionary<string, object> properties;
        Dictionary<string, int> propertyIDs;

        string id;
        string name;
        string type;
        string path;
        string templatesPath;
        string containerID;
        string ownerID;
        string versionID;
        string smtpServer;
        int smtpPort;
        string smtpAccount;
        string smtpPassword;
        bool smtpEnableSSL;

        #endregion

        #region Public properties

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string TemplatesPath
        {
            get { return templatesPath; }
            set { templatesPath = value; }
        }

        public string ContainerID
        {
            get { return containerID; }
            set { containerID = value; }
        }

        public string OwnerID
        {
            get { return ownerID; }
            set { ownerID = value; }
        }

        public string VersionID
        {
            get { return versionID; }
            set { versionID = value; }
        }

        public string SmtpServer
        {
            get { return smtpServer; }
            set { smtpServer = value; }
        }

        public int SmtpPort
        {
            get { return smtpPort; }
            set { smtpPort = value; }
        }

        public string SmtpAccount
        {
            get { return smtpAccount; }
            set { smtpAccount = value; }
        }

        public string SmtpPassword
        {
            get { return smtpPassword; }
            set { smtpPassword = value; }
        }

        public bool SmtpEnableSSL
        {
            get { return smtpEnableSSL; }
            set { smtpEnableSSL = value; }
        }

        /// <summary>
        /// Builds a fresh SmtpClient from the current fields, so settings changed after
        /// construction take effect on the next send. The message is disposed after sending, so
        /// callers must not reuse it or its attachments afterwards.
        /// </summary>
        public void SendMailMessage(System.Net.Mail.MailMessage MailMessage)
        {
            System.Net.Mail.SmtpClient emailClient;

            emailClient = new System.Net.Mail.SmtpClient(SmtpServer, SmtpPort);

            emailClient.EnableSsl = SmtpEnableSSL;

            // Credentials are assigned even when no account is configured, in which case both the
            // user name and the password are null.
            emailClient.Credentials = new System.Net.NetworkCredential(SmtpAccount, SmtpPassword);
            emailClient.Send(MailMessage);
            MailMessage.Dispose();
            emailClient.Dispose();
        }

        /// <summary>Dictionary with keys - property names and values - property objects of type int, DateTime, string or bool</summary>
        public Dictionary<string, object> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        /// <summary>Dictionary with keys - property names and values - object property IDs</summary>
        public Dictionary<string, int> PropertyIDs
        {
            get { return propertyIDs; }
            set { propertyIDs = value; }
        }

        #endregion

        public ObjectTypes ObjectType
        {
            get
            {
                // Parses the runtime class name, not a stored value, so a derived class resolves
                // to the member matching its own name. Enum.Parse throws if ObjectTypes has no
                // member with that name.
                return (ObjectTypes)Enum.Parse(typeof(ObjectTypes), GetType().Name);
            }
        }

        #region Constructors

        public Site()
        {
            properties = new Dictionary<string, object>();
            propertyIDs = new Dictionary<string, int>();

            // Runs after the dictionaries exist and touches only the SMTP fields, which later
            // setter calls can overwrite.
            ReadSettings();
        }

        #endregion

        /// <summary>
        /// Starts the SMTP settings from the application's system.net/mailSettings/smtp section,
        /// so a site whose stored properties name no mail server still sends through that one.
        /// </summary>
        void ReadSettings()
        {
            var smtp = System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp") as System.Net.Configuration.SmtpSection;
            // Without the section or its network element, the SMTP fields keep their defaults:
            // null strings, port 0 and SSL off.
            if (smtp == null || smtp.Network == null)
                return;

            smtpServer = smtp.Network.Host;
            smtpPort = smtp.Network.Port;
            smtpAccount = smtp.Network.UserName;
            smtpPassword = smtp.Network.Password;
            smtpEnableSSL = smtp.Network.EnableSsl;
        }
    }
}
