// Stand-in for the MyBeanJar rewards plug-in: no MyBeanJar service here. Nobody is authenticated, sign-up
// and log-in answer a failure status, location is not available; sponsors and categories are those a
// test's own call gives (TestSetSponsors, TestSetCategories), none otherwise; no missed award. Answers
// come on the next frame.
// Built with the game (src/MBJObjects.cs holds the plug-in's MBJ* types): Stubs.csproj leaves this
// folder out and Game.csproj compiles it.
using System;
using System.Collections.Generic;
using UnityEngine;
using StandIn;

public sealed class MyBeanJar : MonoBehaviour
{
	const string NO_SERVICE = "MyBeanJar is not available here";

	static List<MBJSponsor> _liSponsors = new List<MBJSponsor>();
	static List<MBJCategory> _liCategories = new List<MBJCategory>();

	public bool Authenticated
	{
		get { return false; }
	}

	public bool bLocationAvailable
	{
		get { return false; }
	}

	// tests only
	public static void TestSetSponsors( List<MBJSponsor> liSponsors )
	{
		_liSponsors = liSponsors;
	}

	// tests only
	public static void TestSetCategories( List<MBJCategory> liCategories )
	{
		_liCategories = liCategories;
	}

	public List<MBJSponsor> GetSponsorList()
	{
		return new List<MBJSponsor>( _liSponsors );
	}

	public List<MBJCategory> GetCategories()
	{
		return new List<MBJCategory>( _liCategories );
	}

	public void ValidateUser( string userName, Action<object, string> callback )
	{
		Fail( callback );
	}

	public void RegisterUser( string userName, string password, string email, string location, string[] categories, Action<object, string> callback, bool useLocation )
	{
		Fail( callback );
	}

	public void AuthenticateUser( string userName, string password, Action<object, string> callback )
	{
		Fail( callback );
	}

	public void ConsumeAward( MBJAward award )
	{
	}

	public MBJAward GetMissedAward()
	{
		return null;
	}

	// answers a status list holding "Status fail", with the reason as message
	static void Fail( Action<object, string> callback )
	{
		PluginCallbacks.Later( () => callback( new List<string> { "Status fail" }, NO_SERVICE ) );
	}
}
