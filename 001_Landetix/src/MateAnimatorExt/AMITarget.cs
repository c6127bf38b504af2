namespace MateAnimatorExt
{
	using UnityEngine;
	
	/*
		For:
			Targets, host, classes that have a data holder and anim cache but 
			can be called models.
		Usage:
			Implement this interface in whatever class is the host in your 
			target objects.
	*/
	public interface AMITarget
	{
		//
		//	data provider:
		//		these return or do simple ops on or to the targets tranform and data holdes:
		//
		Transform TargetGetRoot( );
		/// <summary>
		/// Returns the Transform whose data the sequencer reads and writes, kept apart from
		/// TargetGetRoot.
		/// </summary>
		Transform TargetGetDataHolder( );
		bool TargetIsMeta( );

		//		tracking and miscellaneous:
		void TargetMissing(  string path, bool isMissing );//path misses or not
		//		cache:
		Transform TargetGetCache( string path );
		/// <summary>
		/// Stores a resolved Transform under path; TargetGetCache reads it back by the same path
		/// string.
		/// </summary>
		void TargetSetCache( string path, Transform obj );
		//		object interaction:
		void TargetSequenceComplete( AMSequence seq );
		/// <summary>
		/// Receives the key that fired and its payload along with the sequence.
		/// </summary>
		void TargetSequenceTrigger( AMSequence seq, AMKey key, AMTriggerData trigDat );
	}
}
