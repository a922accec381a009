// Stand-in for the Tapjoy plug-in's placement events (Android): no ad network here, so every event
// answers that it has no content (no fill).
using StandIn;

// what a placement event tells its owner
public interface ITapjoyEvent
{
	void SendEventSucceeded( TapjoyEvent tapjoyEvent, bool contentIsAvailable );
	void SendEventFailed( TapjoyEvent tapjoyEvent, string error );
	void ContentIsReady( TapjoyEvent tapjoyEvent, int status );
	void ContentDidAppear( TapjoyEvent tapjoyEvent );
	void ContentDidDisappear( TapjoyEvent tapjoyEvent );
	void DidRequestAction( TapjoyEvent tapjoyEvent, TapjoyEventRequest request );
}

public sealed class TapjoyEventRequest
{
	public void EventRequestCompleted()
	{
	}
}

public sealed class TapjoyEvent
{
	readonly string _sName;
	readonly ITapjoyEvent _oCallback;

	public TapjoyEvent( string eventName, ITapjoyEvent callback )
	{
		_sName = eventName;
		_oCallback = callback;
	}

	public string GetName()
	{
		return _sName;
	}

	public void EnablePreload( bool shouldPreload )
	{
	}

	public void Send()
	{
		PluginCallbacks.Later( () => _oCallback.SendEventSucceeded( this, false ) );
	}

	public bool IsContentAvailable()
	{
		return false;
	}

	public bool IsContentReady()
	{
		return false;
	}

	public void Show()
	{
		// nothing to show
	}
}
