namespace Landetix.Model.Character.LimitBreak
{
	// Token: 0x020005C6 RID: 1478
	public class LimitBreakFacadeBuilder
	{
		// Token: 0x060019C7 RID: 6599 RVA: 0x000BBFE8 File Offset: 0x000BA1E8
		public LimitBreakFacade BuildDefault()
		{
			// Each call returns a new facade with fresh state.
			return new LimitBreakFacade();
		}
	}
}
