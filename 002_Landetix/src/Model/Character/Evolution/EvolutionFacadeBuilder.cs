/*
 * Creates EvolutionFacade instances; the builder holds no state, so BuildDefault returns a new
 * facade on each call.
 */
namespace Landetix.Model.Character.Evolution
{
    public class EvolutionFacadeBuilder
    {
        public EvolutionFacadeBuilder()
        {

        }

        /// <summary>
        /// 進化の基本的なインスタンスを作成する
        /// </summary>
        /// <returns></returns>
        public EvolutionFacade BuildDefault()
        {
            return new EvolutionFacade();
        }
    }
}
