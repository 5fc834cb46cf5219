/*
 * Sends EMS log messages to a storage controller; the four level-specific methods each pass a
 * fixed EmsLogLevel to SendEmsMessage.
 */
using System;
using System.Net;

using NetApp.Ontapi.Filer.Ems;

namespace ValriVik.ClusterResource.Zapi {
    public class EmsApi : IEmsApi {

	private IStorageController _controller;

	public EmsApi(IStorageController controller) {
	    _controller = controller;
	}

	public void SendEmsMessage(string category, string description, int EventId, EmsLogLevel LogLevel) {
	    // Each message carries this assembly's version, the local host name and a fixed event
	    // source, with AutoSupport off. The level enum is sent as its numeric value, and the
	    // result is discarded.
	    EmsAutosupportLog message = new EmsAutosupportLog();
	    message.AppVersion = GetType().Assembly.GetName().Version.ToString();
	    message.AutoSupport = false;
	    message.Category = category;
	    message.ComputerName = Dns.GetHostName();
	    message.EventDescription = description;
	    message.EventId = EventId;
	    message.EventSource = "OCSR for Microsoft";
	    message.LogLevel = (long)LogLevel;
	    _controller.Invoke<EmsAutosupportLogResult>(message);
	}

	public void SendEmsError(string category, string description, int EventId) {
	    SendEmsMessage(category, description, EventId, EmsLogLevel.Error);
	}
	
	public void SendEmsWarning(string category, string description, int EventId) {
	    SendEmsMessage(category, description, EventId, EmsLogLevel.Warning);
	}
	
	public void SendEmsNotice(string category, string description, int EventId) {
	    SendEmsMessage(category, description, EventId, EmsLogLevel.Notice);
	}

	public void SendEmsInfo(string category, string description, int EventId) {
	    SendEmsMessage(category, description, EventId, EmsLogLevel.Info);
	}
    }
}
