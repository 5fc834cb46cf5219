/*
 * Wraps an ONTAP API connection to one storage host behind IStorageController. It stores the host
 * name, credentials and preferred protocol, creates the underlying NaController lazily on the
 * first Invoke, and sends every API call through Invoke. Open first checks that the host name
 * resolves within half a second. Invoke turns socket and web failures into NaConnectionException
 * and, when the protocol is Auto, retries once over HTTP on port 80. The Volume, SnapMirror,
 * System and similar properties each return a new API wrapper bound to this instance, so they all
 * share its connection and protocol state.
 */
using System;
using NetApp.Ontapi;
using NetApp.Ontapi.Filer;
using System.Threading;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource
{
    public class StorageController : IStorageController
    {
        private NaController _controller;
        private OntapiCredential _credentials;
        /// <summary>
        /// This becomes true after the first successful call and is never reset. CurrentProtocol
        /// relies on it.
        /// </summary>
        private bool _connected = false;

        public ManagementProtocol PreferredProtocol { get; set; }

        public String HostName { get; set; }

        static StorageController()
        {
            DisableCertificateVerification();
        }

        /// <summary>
        /// Timeout in milliseconds that Open applies to a new NaController. The Timeout setter
        /// updates it, so a value set before the first call is still used.
        /// </summary>
        private int _initialTimeout = 10000;

        /// <summary>
        /// No network work happens here. The connection is prepared by the first Invoke or by an
        /// explicit Open.
        /// </summary>
        public StorageController(String hostname, String username, String password, ManagementProtocol protocol)
        {
            HostName = hostname;
            _credentials = new OntapiCredential(username, password);
            PreferredProtocol = protocol;
        }

        /// <summary>
        /// Calling Open again replaces the NaController, which drops any HTTP settings left by an
        /// earlier fallback. With Auto, neither protocol branch runs, so the port and protocol stay
        /// as NaController starts them.
        /// </summary>
        public void Open()
        {
            CheckHostname(HostName);
            _controller = new NaController(HostName);
            _controller.Credentials = _credentials;

            // Set Protocol
            // This is meant for Filer connections.  A "Console Connection" could be created.
            if (PreferredProtocol == ManagementProtocol.HTTP)
            {
                _controller.Port = 80;
                _controller.Protocol = ServerProtocol.HTTP;
            }
            else if (PreferredProtocol == ManagementProtocol.HTTPS)
            {
                _controller.Port = 443;
                _controller.Protocol = ServerProtocol.HTTPS;
            }

            _controller.TimeoutMsec = _initialTimeout;
        }

        /// <summary>
        /// Throws NaConnectionException when the name does not resolve within 500 ms. A lookup that
        /// finishes in time but fails throws from EndGetHostAddresses instead.
        /// </summary>
        private void CheckHostname(string hostname)
        {
            // Each lookup has its own handle, so a late callback of an earlier lookup cannot signal this one.
            var dnsLookupHandle = new AutoResetEvent(false);
            IAsyncResult dnsRequest = null;
            dnsRequest = global::System.Net.Dns.BeginGetHostAddresses(hostname, new AsyncCallback(a =>
            {
                // This lock pairs with the one around Close below. As a result the callback either
                // signals an open handle or sees that the handle is closed, and it never signals
                // after Close.
                lock (dnsLookupHandle)
                {
                    if (!dnsLookupHandle.SafeWaitHandle.IsClosed)
                    {
                        dnsLookupHandle.Set();
                    }
                    else
                    {
                        try
                        {

                            // Complete the request if the DNS resolve finished after the wait timed out
                            global::System.Net.Dns.EndGetHostAddresses(dnsRequest);
                        }
                        catch { }
                    }
                }
            }), null);

            // WaitOne returns false after 500 ms without a signal. The handle is closed in either
            // case, so a late callback takes the completing branch.
            var result = dnsLookupHandle.WaitOne(500); // half sec
            lock (dnsLookupHandle)
            {
                dnsLookupHandle.Close();
            }

            if (result)
            {
                // Completing the request rethrows any error the lookup hit, even though it
                // finished in time.
                global::System.Net.Dns.EndGetHostAddresses(dnsRequest);
            }
            else
            {
                throw new NaConnectionException(string.Format("Host {0} could not be found", hostname), new System.Net.Sockets.SocketException(11001));
            }
        }

        /// <summary>
        /// Example: with PreferredProtocol set to Auto, CurrentProtocol also returns Auto, so a
        /// connection failure falls through to _TryHttp. With HTTP or HTTPS the failure is
        /// rethrown. Authentication errors and other API errors are not caught here and reach the
        /// caller directly.
        /// </summary>
        public virtual T Invoke<T>(NaApi<T> api)
        {
            if (_controller == null)
            {
                // Open runs outside the try, so a failed DNS check escapes as
                // NaConnectionException without the HTTP retry.
                Open();
            }

            // Initial Attempt to Invoke
            try
            {
                return this._TryInvoke(api);
            }
            catch (NaConnectionException)
            {
                // Do not reattempt if not auto detecting.
                if (PreferredProtocol != ManagementProtocol.Auto ||
                    CurrentProtocol != ManagementProtocol.Auto)
                {
                    throw;
                }
            }

            //If using Auto detection and HTTPS failed
            return this._TryHttp(api);
        }

        /// <summary>
        /// Gives callers one exception type for reachability problems. Raw socket errors, web
        /// errors and NaExceptions caused by a WebException are wrapped with a message that names
        /// the host, port and protocol. Authentication errors and other NaExceptions keep their own
        /// type.
        /// </summary>
        internal virtual T _TryInvoke<T>(NaApi<T> api)
        {
            try
            {
                T result = api.Invoke(_controller);
                _connected = true;
                return result;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                throw new NaConnectionException(GetConnectionErrorMessage(), ex);
            }
            catch (NaConnectionException)
            {
                throw;
            }
            catch (NaAuthException)
            {
                throw;
            }
            catch (NaException ex)
            {
                if (ex.InnerException is System.Net.WebException)
                {
                    throw new NaConnectionException(GetConnectionErrorMessage(), ex);
                }
                throw;
            }
            catch (System.Net.WebException ex)
            {
                throw new NaConnectionException(GetConnectionErrorMessage(), ex);
            }
        }

        private string GetConnectionErrorMessage()
        {
            return string.Format("Could not connect to {0} on port {1} for protocol {2}.",
                _controller.Name,
                _controller.Port,
                _controller.Protocol);
        }

        /// <summary>
        /// On success the HTTP settings stay on the NaController, so later calls on this instance
        /// use HTTP on port 80. On any failure, port 443 and HTTPS are restored before the rethrow,
        /// so the next Invoke tries HTTPS first again.
        /// </summary>
        internal virtual T _TryHttp<T>(NaApi<T> api)
        {
            _controller.Port = 80;
            _controller.Protocol = ServerProtocol.HTTP;
            try
            {
                return this._TryInvoke(api);
            }
            catch
            {
                _controller.Port = 443;
                _controller.Protocol = ServerProtocol.HTTPS;
                throw;
            }
        }

        private static void DisableCertificateVerification()
        {
            // Force .NET to accept self-signed certificates (issue 340)
            global::System.Net.ServicePointManager.ServerCertificateValidationCallback
                = delegate(Object sender,
                           System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                           System.Security.Cryptography.X509Certificates.X509Chain chain,
                           System.Net.Security.SslPolicyErrors errors)
                {
                    return (true);
                };
        }

        public string GetOption(string optionName)
        {
            NetApp.Ontapi.Filer.Options.OptionsGet request = new NetApp.Ontapi.Filer.Options.OptionsGet();
            request.Name = optionName;

            // Going through Invoke gives this call the same lazy open and HTTP fallback as the API
            // wrappers.
            NetApp.Ontapi.Filer.Options.OptionsGetResult result = this.Invoke(request);
            return result.Value;
        }


        /// <summary>
        /// Gets the protocol which was last successfully used.
        /// <para />
        /// If Auto detect protocol, returns the protocol used before an successful connection is made
        /// </summary>
        /// <returns>Preferred Protocol or Auto for AutoDetect before attempted connection.</returns>
        public ManagementProtocol CurrentProtocol
        {
            get 
            {
                // With Auto preferred this always returns Auto, even after a successful HTTP
                // fallback. Otherwise the actual protocol is read only after a call has succeeded.
                if (PreferredProtocol == ManagementProtocol.Auto || !_connected)
                {
                    return PreferredProtocol;
                }

                return (_controller.Protocol == ServerProtocol.HTTP) ?
                        ManagementProtocol.HTTP : ManagementProtocol.HTTPS;
            }
        }

        public TimeSpan Timeout
        {
            get
            {
                if (_controller == null)
                {
                    return TimeSpan.FromMilliseconds(_initialTimeout);
                }
                return TimeSpan.FromMilliseconds(_controller.TimeoutMsec);
            }
            set
            {
                // The cast drops fractional milliseconds. For example, 1.5 seconds is stored as
                // 1500.
                _initialTimeout = (int)value.TotalMilliseconds;
                if (_controller != null)
                {
                    _controller.TimeoutMsec = (int)value.TotalMilliseconds;
                }
            }
        }


        public ConnectionType GetConnectionType()
        {
            if (_controller != null)
            {
                return _controller.GetConnectionType();
            }
            // Before Open there is no NaController to ask, so FILER is returned as the default.
            return ConnectionType.FILER;
        }

        public string UserName
        {
            get
            {
                return _credentials.UserName;
            }
        }

        public Zapi.IVolumeApi Volume
        {
            // Each access builds a new wrapper bound to this instance, so every wrapper shares its
            // connection, protocol and timeout.
            get { return new Zapi.VolumeApi(this); }
        }

        public Zapi.ISnapshotApi Snapshot
        {
            get { return new Zapi.SnapshotApi(this); }
        }

        public Zapi.ISnapMirrorApi SnapMirror
        {
            get { return new Zapi.SnapMirrorApi(this); }
        }

        public Zapi.ILunApi Lun
        {
            get { return new Zapi.LunApi(this); }
        }

        public Zapi.IAggregateApi Aggregate
        {
            get { return new Zapi.AggregateApi(this); }
        }

        public Zapi.IIGroupApi IGroup
        {
            get { return new Zapi.IGroupApi(this); }
        }

        public Zapi.ISystemApi System
        {
            get { return new Zapi.SystemApi(this); }
        }

        public Zapi.IUseradminApi Useradmin
        {
            get { return new Zapi.UseradminApi(this); }
        }

        public Zapi.ILicenseApi License
        {
            get { return new Zapi.LicenseApi(this); }
        }

        public Zapi.IEmsApi Ems
        {
            get { return new Zapi.EmsApi(this); }
        }

        public Zapi.VFilerApi VFiler
        {
            get { return new Zapi.VFilerApi(this); }
        }
    }
}
