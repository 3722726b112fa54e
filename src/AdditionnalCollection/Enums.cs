/*
 * Enums and delegate types shared across the game.
 */
namespace AdditionnalCollection
{
    public enum eGameState { Preloading, Tutorial, Intro, Play, Pause, LooseAnimation, EndGame }

    public enum eBonusType { Coins, Nonos }

    public enum eBoostType { BillzX2, NoNosX2 }

    /// <summary>
    /// The player parses these names as text: a Left or Right ending changes lane and an Up or Down
    /// start jumps or slides, so renaming a member changes gesture handling.
    /// </summary>
    public enum eGesture { None, Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight }

    public enum eTutorialStep { Left, Right, Jump, Slide, End }

    public enum eConfirmationType { NotEnoughBillz, NotEnoughBillzGCluster, ComunicationError, QuitGame, NeedToLoginToBuyBillz }

    public delegate void SimpleAction();
    public delegate void EventHandlerGesture(eGesture _gesture);
    public delegate void EventHandlerString(string _s);
}
