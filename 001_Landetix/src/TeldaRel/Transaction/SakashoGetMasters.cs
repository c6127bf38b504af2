/*
 * Fetches the named master tables through a Sakasho job and turns the JSON reply into Dao objects.
 * It moves the transaction's Status from WAITING through DESERIALIZE to SUCCESS or ERROR.
 * SendSakashoRequest starts a coroutine that runs the fetch job and then DeserializeInternal.
 * DeserializeInternal parses the JSON on a worker thread, records revisions and server time, and
 * builds one Dao per table by reflection. deserializeFailed carries any conversion failure back to
 * the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using TeldaRel.Sakasho;
using UniRx;

namespace TeldaRel.Transaction
{
	public class SakashoGetMasters : SakashoTransactionObject
	{
		/// <summary>
		/// Table names with the master class prefix removed; this is the same array the caller
		/// passed in.
		/// </summary>
		private string[] names;

		/// <summary>
		/// Set by DeserializeInternal when a table fails to convert, and read once that job has
		/// finished.
		/// </summary>
		private bool deserializeFailed;

		private SakashoGetMasters()
		{
		}

		public SakashoGetMasters(string[] names, TransactionCallback callback = null )
		{
			this.names = names;
			this.aas = callback;
			
			// Removes every occurrence of the prefix in place, so the caller's array changes too;
			// with prefix P, "PItem" becomes "Item".
			for( int i = 0 ; i < names.Length ; i++ )
			{
				this.names[i] = this.names[i].Replace( TransactionSetting.MasterClassPrefix , string.Empty ); 
			}
		}

		protected override void SendSakashoRequest ()
		{
			JobManager.Run( new Job( this.SendSakashoRequestInternal() , "GetMasters SendRequest" ) );
		}

		IEnumerator SendSakashoRequestInternal()
		{
			SakashoGetMastersJob job = new SakashoGetMastersJob( names , "GetMasters SakashoGetMastersJob"  );
			
			yield return JobManager.Run( job );
			
			// 帰ってきたらステータスが変わってない！？
			if( this.Status != TransactionStatus.WAITING ) 
			{
				Debug.LogWarning( "Trying to call SakashoCallback at Invalid status : " + this.Status );
				yield break;
			}
			
			this.Status = TransactionStatus.DESERIALIZE;
			
			if( job.IsSuccess )
			{
				yield return JobManager.Run( new Job( DeserializeInternal( job.AsyncResult.ResultData ) , "GetMasters DeserializeInternal" ) );
				
				if( this.deserializeFailed )
				{
					this.ErrorObj = new TransactionError( SakashoApiCode.SakashoMaster_GetMasters , job.AsyncResult.ErrorCode ) ;
					this.Status = TransactionStatus.ERROR ;
				}
				else
				{
					this.Status = TransactionStatus.SUCCESS ;
				}
			}
			else
			{
				this.ErrorObj = new TransactionError( SakashoApiCode.SakashoMaster_GetMasters , job.AsyncResult.ErrorCode ) ;
				this.Status = TransactionStatus.ERROR ;
			}
		}

		IEnumerator DeserializeInternal( string json )
		{
			var startTime = Time.realtimeSinceStartup;
			this.deserializeFailed = false;


			var jsonParser = new AsyncJsonParser( json );

			var processor = new AsyncThreadPoolProcessor( jsonParser );
			// Parsing runs off the main thread, and the loop below polls once per frame until it
			// is done.
			processor.Run();

			while ( !processor.IsDone ) yield return null;

			var dict = (IDictionary)jsonParser.ResudltDict;

			this.AssetVersion = (string)dict [ "SAKASHO_CURRENT_ASSET_REVISION" ];
			this.MasterVersion = dict [ "SAKASHO_CURRENT_MASTER_REVISION" ].ToString();
			this.ServerTimestamp = long.Parse( dict [ "SAKASHO_CURRENT_DATE_TIME" ].ToString() );
			// Also updates the shared ServerTime clock, so other code sees the server's time from
			// this reply.
			ServerTime.Timestamp = ServerTimestamp;

			Debug.Log( "MiniJSON parse finished : " + ( Time.realtimeSinceStartup - startTime ) );

			yield return null;

			var masterDict = (IDictionary)dict [ "master" ];
		
			var defaultAssembly = typeof( Dao ).Assembly;
			// The table names are copied into an array whose length is the count the final wait
			// compares against.
			var nameList = new string[ masterDict.Keys.Count ];
			masterDict.Keys.CopyTo( nameList, 0 );

			System.Func<string,Dao> convert = (className) =>
			{
				var ctd = (IDictionary)masterDict[ className ];
				var ctdata = (IList)ctd[ "data" ];

				// A table key "Item" maps to the class named prefix + "Item".
				var dClassName = TransactionSetting.MasterClassPrefix + className;

					// Type.GetType with no assembly name only searches the calling and core
					// assemblies, so the lookup falls back to the game's assembly. That fallback
					// throws if the type is missing.
					var daoType = Type.GetType( dClassName , false );

					if ( daoType == null )
						daoType = defaultAssembly.GetType( dClassName , true );

					// Each Dao class needs a public constructor taking the table's data list;
					// without one, ctor is null, Invoke throws, and the error path is taken.
					var ctor = daoType.GetConstructor( new Type[] { typeof(IList) } );
					var dao = (Dao)ctor.Invoke( new object[] { ctdata } );
			
				return dao;
			};

			Observable.Create<Dao> ( ( observer ) => {
				try {
					// The first failing table stops the loop, and Daos already emitted stay in
					// daoList.
					for ( var i = 0 ; i < nameList.Length ; i ++ ) {
						observer.OnNext( convert( nameList[ i ] ) );
					}
				} catch ( Exception e ) {
					observer.OnError( e );
				}
				return null;
			} ).SubscribeOn( Scheduler.ThreadPool ).ObserveOnMainThread().Subscribe( ( dao ) => {
				if( dao != null )
				{
					// ObserveOnMainThread makes these additions happen on the main thread, while
					// conversion itself runs on the thread pool.
					this.daoList.Add( dao );
					Debug.Log( "<color=cyan> Dao parse finished: Name:" + dao + " Time:" + ( Time.realtimeSinceStartup - startTime ) + "</color>" );
				}
			}, ( e ) => {
				// Setting the flag ends the wait below and makes the calling coroutine report
				// ERROR.
				this.deserializeFailed = true;
				Debug.LogException( e );
			} );

			// This waits until one Dao has been added per table, or a conversion fails. With zero
			// tables it finishes at once.
			yield return new WaitWhile ( () => {
				return !this.deserializeFailed && daoList != null && daoList.Count != nameList.Length ;
			} );
		}
	}
}
