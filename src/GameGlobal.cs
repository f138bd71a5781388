/*
 * Holds one shared GameGlobal whose ChangeGameStateImmediate swaps the active game state at once.
 */
namespace MIRELIX
{
    public class GameGlobal
    {
        private static readonly GameGlobal instance = new GameGlobal();

        static GameGlobal()
        {

        }

        private GameGlobal()
        {

        }

        public static GameGlobal Instance
        {
            get { return instance; }
        }

        private void Init()
        {

        }

        /// <summary>
        /// The old state terminates before the new one is stored and initialised, so their
        /// Terminate and Init calls never overlap.
        /// </summary>
        public void ChangeGameStateImmediate(BaseGameState newgamestate)
        {
            Tanarec.Instance.CurrentGameState.Terminate();
            Tanarec.Instance.CurrentGameState = null;
            Tanarec.Instance.CurrentGameState = newgamestate;
            Tanarec.Instance.CurrentGameState.Init();
        }
    }
}
