// Stand-in support for the phone plug-ins (no SDK of its own): the plug-ins answer later, from their own
// side, never inside the call that asked; the stand-ins queue their answers here and they are delivered
// on the next frame (Update of a hidden object), on the game's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
	public sealed class PluginCallbacks : MonoBehaviour
	{
		static readonly List<Action> _liPending = new List<Action>();
		static PluginCallbacks _runner;

		// queues an answer for the next frame
		public static void Later( Action action )
		{
			lock( _liPending )
			{
				_liPending.Add( action );
			}

			if( null == _runner )
			{
				GameObject go = new GameObject( "PluginCallbacks" );
				DontDestroyOnLoad( go );
				_runner = go.AddComponent<PluginCallbacks>();
			}
		}

		// delivers what is queued (a test without a frame loop may call it itself)
		public static void RunPending()
		{
			Action[] aActions;

			lock( _liPending )
			{
				aActions = _liPending.ToArray();
				_liPending.Clear();
			}

			for( int i = 0; i < aActions.Length; i++ )
			{
				aActions[i]();
			}
		}

		// a new start: answers still queued are dropped and the plug-ins forget this run's sessions,
		// balances and the handlers the game's objects gave them
		internal static void Reset()
		{
			lock( _liPending )
			{
				_liPending.Clear();
			}
			FacebookCombo.Reset();
			TwitterCombo.logout();
			Prime31.PlayGameServices.Reset();
			TapjoyPlugin.TestSetTapPoints( 0 );
			SponsorPay.SponsorPayPluginMonoBehaviour.Reset();
		}

		void Update()
		{
			RunPending();
		}
	}
}
