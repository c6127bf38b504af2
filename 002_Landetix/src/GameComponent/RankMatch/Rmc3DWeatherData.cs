/*
 * Static lookup tables keyed by fever state: a name suffix per state, particle effect names per
 * weather, and a main light intensity scale per state. Each getter scans its table in order and
 * throws when nothing matches, so a new RmcFeverState value needs entries in the suffix and light
 * tables before it is looked up.
 */
using System;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch
{
	//! 天気データ置き場
	public static class Rmc3DWeatherData
	{
		//=========================================================================
		//! public
		//=========================================================================
		//! サフィックスを取得
		public static string Suffix( RmcFeverState state )
		{
			// The first entry for the state wins, and a missing state throws instead of returning
			// a default.
			for( int index = 0; index < suffixTable.Length; index++ )
			{
				if( suffixTable[ index ].feverState == state )
				{
					return suffixTable[ index ].suffix;
				}
			}
			
			throw new Exception( string.Format( "FeverState {0} suffix data dose not exist", state ) );
		}
		
		//=========================================================================
		//! public class
		//=========================================================================
		public class WeatherParticleSet
		{
			//! 3Dパーティクルリスト
			public bool isFever;
			public string pawnMove;
			public string torchFire_Smolder;
			public string torchFire_Start;
			public string torchFire_Extreme;
			public string torchFire_Half;
			
			public WeatherParticleSet( bool _isFever, string _pawnMove, string _torchFire_Smolder, string _torchFire_Start, string _torchFire_Extreme, string _torchFire_Half )
			{
				isFever = _isFever;
				pawnMove = _pawnMove;
				torchFire_Smolder = _torchFire_Smolder;
				torchFire_Start = _torchFire_Start;
				torchFire_Extreme = _torchFire_Extreme;
				torchFire_Half = _torchFire_Half;
			}
		}
		
		/// <summary>
		/// The set is chosen by one flag: Fever gets the storm set, while BeforeFever and Normal
		/// both get the non-fever set. The exception below can only happen if one of the two table
		/// entries is removed.
		/// </summary>
		public static WeatherParticleSet GetParticleSet( RmcFeverState feverState ) 
		{
			//! 嵐かどうか
			var isFever = ( feverState == RmcFeverState.Fever );
			
			for( int index = 0; index < particleSet.Length; index++ )
			{
				if( particleSet[ index ].isFever == isFever )
				{
					return particleSet[ index ];
				}
			}
			
			throw new Exception( string.Format( "FeverState {0} particle set data dose not exist", feverState ) );
		}
		//=========================================================================
		//! public 光の強さ
		//=========================================================================
		public class WeatherMainLight
		{ 
			/// <summary>
			/// intensityScale is a public field, while weather can be set only by the constructor.
			/// </summary>
			public float intensityScale;
			
			public RmcFeverState weather
			{
				get;
				private set;
			}
			
			public WeatherMainLight( RmcFeverState _weather, float _intensityScale )
			{
				weather = _weather;
				intensityScale = _intensityScale;
			}
		}
		
		//! 天気にまつわる光の取得
		public static float GetMainLightIntensityScale( RmcFeverState state )
		{
			// The value returned is the multiplier stored for the state in mainLightScales; a
			// state missing from the table throws.
			for( int index = 0; index < mainLightScales.Length; ++index )
			{
				if( mainLightScales[ index ].weather == state )
				{
					return mainLightScales[ index ].intensityScale;
				}
			}
			throw new Exception( string.Format( "FeverState {0} main light data dose not exist", state ) );
		}
		
		//=========================================================================
		//! private
		//=========================================================================
		private class SuffixTable
		{
			public RmcFeverState feverState;
			public string suffix = string.Empty;
			
			public SuffixTable( RmcFeverState _feverState, string _suffix )
			{
				feverState = _feverState;
				suffix = _suffix;
			}
		}
		
		/// <summary>
		/// Order does not matter to Suffix, which searches by state; each state should appear once,
		/// because only the first match is ever used.
		/// </summary>
		private static readonly SuffixTable[] suffixTable =
		{
			new SuffixTable( RmcFeverState.Fever,       "arashi" ),
			new SuffixTable( RmcFeverState.BeforeFever, "kumori" ),
			new SuffixTable( RmcFeverState.Normal,      "hare" ),
		};
		
		/// <summary>
		/// GetParticleSet takes the first entry with a matching isFever, so one entry for each flag
		/// value covers every state.
		/// </summary>
		private static readonly WeatherParticleSet[] particleSet =
		{
			new WeatherParticleSet( false, "fx_event_move_somke01",
			                        "fx_event_fire_smolder03",
			                        "fx_event_fire_start03",
			                        "fx_event_fire_extreme03",
			                        "fx_event_fire_half03"
			),
			new WeatherParticleSet( true,  "fx_event_move_mud_splash01",
			                        "fx_event_storm_fire_smolder03",
			                        "fx_event_storm_fire_start03",
			                        "fx_event_storm_fire_extreme03",
			                        "fx_event_strom_fire_half03"
			),
		};
		
		//=========================================================================
		//! private 光の強さ
		//=========================================================================
		private static readonly WeatherMainLight[] mainLightScales =
		{
			new WeatherMainLight(  RmcFeverState.Normal, 1.0f ),
			new WeatherMainLight(  RmcFeverState.BeforeFever, 0.8f ),
			new WeatherMainLight(  RmcFeverState.Fever, 0.6f ),
		};
	}
}
