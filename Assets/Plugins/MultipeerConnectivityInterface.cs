/*
 * Declares native functions resolved from the app's own binary and public static methods with
 * matching names for session control, data exchange and status bar toggling. The public methods
 * take no action, and the getters return fixed defaults.
 */
using System;
using System.Runtime.InteropServices;

public class MultipeerConnectivityInterface
{
	
	//Void Func
	[DllImport("__Internal")]
	private static extern void _Init();

	[DllImport("__Internal")]
	private static extern void _Destroy();

	[DllImport("__Internal")]
	private static extern void _StartAdvertise();

	[DllImport("__Internal")]
	private static extern void _StopAdvertise();

	[DllImport("__Internal")]
	private static extern void _StartBrowsing();

	[DllImport("__Internal")]
	private static extern void _StopBrowsing();

	[DllImport("__Internal")]
	private static extern void _SendData(string data);

	[DllImport("__Internal")]
	private static extern string _GetReceivedData();

	//Int
	[DllImport("__Internal")]
	private static extern int _GetSessionState();

	[DllImport("__Internal")]
	private static extern int _GetErrorCode();

	[DllImport("__Internal")]
	private static extern void _StatusBarOn();

	[DllImport("__Internal")]
	private static extern void _StatusBarOff();

	public static void Init()
	{
	}

	public static void Destroy()
	{
	}

	public static void StartAdvertise()
	{
	}

	public static void StopAdvertise()
	{
	}

	public static void StartBrowsing()
	{
	}

	public static void StopBrowsing()
	{
	}

	public static void SendData(string data)
	{
	}

	public static string GetReceivedData()
	{
		// Callers get an empty string rather than null, so they can check its length directly.
		return string.Empty;
	}

	public static int GetSessionState()
	{
		// Zero is returned whatever the session's actual state.
		return 0;
	}

	public static int GetErrorCode()
	{
		return 0;
	}

	public static void StatusBarOn()
	{
	}

	public static void StatusBarOff()
	{
	}
}
