// Replacement for the storage-controller client library, written from the callers: the request base,
// the controller connection, credentials and the exceptions. Wire format: the request object is POSTed
// to http(s)://Name:Port/api as DataContractSerializer XML (root element = class name, XML namespace
// ending in the CLR namespace); the answer is the result object serialized the same way, or
// <error errno="N" reason="text"/>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace NetApp.Ontapi
{
    /// <summary>
    /// A request whose answer is a <typeparamref name="T"/>; Invoke sends it to a controller.
    /// </summary>
    public abstract class NaApi<T>
    {
        public virtual T Invoke(Filer.NaController server)
        {
            var url = string.Format("{0}://{1}:{2}/api", server.Protocol == Filer.ServerProtocol.HTTPS ? "https" : "http", server.Name, server.Port);
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Proxy = null;
            if (server.TimeoutMsec > 0)
            {
                request.Timeout = request.ReadWriteTimeout = server.TimeoutMsec;
            }
            if (server.Credentials != null)
            {
                var pair = server.Credentials.UserName + ":" + server.Credentials.Password;
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(pair));
            }
            var body = new MemoryStream();
            new DataContractSerializer(GetType()).WriteObject(body, this);
            try
            {
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    body.WriteTo(stream);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = XmlReader.Create(response.GetResponseStream()))
                {
                    server.SetConnectionType(response.Headers["X-Connection-Type"]);
                    reader.MoveToContent();
                    if (reader.LocalName == "error")
                    {
                        throw NaErrnoException.Create(int.Parse(reader.GetAttribute("errno")), reader.GetAttribute("reason"));
                    }
                    return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new NaAuthException(string.Format("Authorization failed for {0} on {1}", server.Credentials?.UserName, server.Name));
                }
                throw new NaConnectionException(string.Format("No answer from {0}:{1}: {2}", server.Name, server.Port, ex.Message), ex);
            }
            catch (IOException ex)
            {
                // The connection was dropped while the request or the answer was on its way.
                throw new NaConnectionException(string.Format("No answer from {0}:{1}: {2}", server.Name, server.Port, ex.Message), ex);
            }
        }
    }

    /// <summary>
    /// The base of every result; errors arrive as exceptions.
    /// </summary>
    public abstract class OntapiResultBase
    {
    }

    public enum ConnectionType
    {
        FILER = 0,
        vFiler = 1
    }

    public class OntapiCredential : NetworkCredential
    {
        public OntapiCredential(string userName, string password) : base(userName, password)
        {
        }
    }

    public class NaException : Exception
    {
        public NaException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The controller could not be reached (refused, no answer, timeout).
    /// </summary>
    public class NaConnectionException : NaException
    {
        public NaConnectionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The controller refused the user name or password.
    /// </summary>
    public class NaAuthException : NaException
    {
        public NaAuthException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The controller answered with an API error; errnos with a class of their own are in
    /// namespace NetApp.Ontapi.ErrnoException.
    /// </summary>
    public class NaErrnoException : NaException
    {
        /// <summary>
        /// Errno of each error class; every other errno is a plain NaErrnoException.
        /// </summary>
        private static readonly Dictionary<int, Type> Table = new Dictionary<int, Type>
        {
            { 13040, typeof(ErrnoException.EVOLUMEDOESNOTEXIST) },
            { 14001, typeof(ErrnoException.EVFILERNOTFOUND) },
            { 14002, typeof(ErrnoException.EAPINOTFOUND) },
            { 14003, typeof(ErrnoException.EVDISK_ERROR_INITGROUP_HAS_VDISK) },
            { 14004, typeof(ErrnoException.ESNAPMIRRORERROR) },
        };

        public int errno;

        public NaErrnoException(int errno, string reason) : base(reason)
        {
            this.errno = errno;
        }

        protected NaErrnoException(string reason) : base(reason)
        {
            errno = Table.First(entry => entry.Value == GetType()).Key;
        }

        internal static NaErrnoException Create(int errno, string reason)
        {
            Type type;
            return Table.TryGetValue(errno, out type) ? (NaErrnoException)Activator.CreateInstance(type, reason) : new NaErrnoException(errno, reason);
        }
    }
}

namespace NetApp.Ontapi.ErrnoException
{
    public class EVOLUMEDOESNOTEXIST : NaErrnoException
    {
        public EVOLUMEDOESNOTEXIST(string reason) : base(reason)
        {
        }
    }

    public class EVFILERNOTFOUND : NaErrnoException
    {
        public EVFILERNOTFOUND(string reason) : base(reason)
        {
        }
    }

    public class EAPINOTFOUND : NaErrnoException
    {
        public EAPINOTFOUND(string reason) : base(reason)
        {
        }
    }

    public class EVDISK_ERROR_INITGROUP_HAS_VDISK : NaErrnoException
    {
        public EVDISK_ERROR_INITGROUP_HAS_VDISK(string reason) : base(reason)
        {
        }
    }

    public class ESNAPMIRRORERROR : NaErrnoException
    {
        public ESNAPMIRRORERROR(string reason) : base(reason)
        {
        }
    }
}

namespace NetApp.Ontapi.Filer
{
    public enum ServerProtocol
    {
        HTTP,
        HTTPS
    }

    /// <summary>
    /// Where and how requests are sent: host name, port, protocol, credentials and timeout.
    /// </summary>
    public class NaController
    {
        private ConnectionType _connectionType;

        public NaController(string hostName)
        {
            Name = hostName;
        }

        public string Name { get; private set; }
        public NetworkCredential Credentials { get; set; }
        public int Port { get; set; } = 443;
        public ServerProtocol Protocol { get; set; } = ServerProtocol.HTTPS;
        public int TimeoutMsec { get; set; }

        /// <summary>
        /// FILER or vFiler, as the controller said in its last answer.
        /// </summary>
        public ConnectionType GetConnectionType()
        {
            return _connectionType;
        }

        internal void SetConnectionType(string value)
        {
            _connectionType = value == "vFiler" ? ConnectionType.vFiler : ConnectionType.FILER;
        }
    }
}

// Namespaces the callers only import.
namespace NetApp.Ontapi.Filer.C { public static class CNamespaceAnchor { } }
namespace NetApp.Ontapi.Filer.Diag { public static class DiagNamespaceAnchor { } }
namespace NetApp.Ontapi.Filer.Nfs { public static class NfsNamespaceAnchor { } }
namespace NetApp.Ontapi.Filer.Vfiler { public static class VfilerNamespaceAnchor { } }
namespace NetApp.Ontapi.Filer.Vol { public static class VolNamespaceAnchor { } }
namespace NetApp.Ontapi.Security { public static class SecurityNamespaceAnchor { } }
