/*
 * Plain string, int and float payload passed to AMITarget.TargetSequenceTrigger with a sequence
 * and key.
 */
namespace MateAnimatorExt
{
	public struct AMTriggerData
	{
		//	Properties:
		public string valueString;
		public int valueInt;
		public float valueFloat;
	}
}
