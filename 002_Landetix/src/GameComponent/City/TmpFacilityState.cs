/*
 * A named state holding three replaceable delegates for begin, end and event handling. The
 * constructor fills them with this instance's empty handlers, so a new state does nothing and
 * reports every message as unhandled until callers assign their own. TmpFacilityStateMachine looks
 * states up by StateName and invokes these delegates.
 */
namespace Landetix.GameComponent.City {
    public class TmpFacilityState {
        // ステート開始デリゲート
        public delegate void BeginStateFunc(string currentState, string previousState);
        // ステート終了デリゲート
        public delegate void EndStateFunc(string currentState, string nextState);
        // イベントメッセージ受信デリゲート
        public delegate bool HandleEventMessageFunc(string eventMessage);

        // ステート開始関数保持変数
        public BeginStateFunc BeginState;
        // ステート終了関数保持変数
        public EndStateFunc EndState;
        // イベントメッセージ受信関数保持変数
        public HandleEventMessageFunc HandleEventMessage;

        // コンストラクタ
        public TmpFacilityState(string name) {
            StateName = name;
            BeginState = OnBeginState;
            EndState = OnEndState;
            HandleEventMessage = OnEventMessage;
        }

        public string StateName { get; set; }

        // ステート開始時に呼ばれる
        public void OnBeginState(string currentState, string previousState) {
            
        }

        public void OnEndState(string currentState, string nextStateName) {
            
        }

        public bool OnEventMessage(string messageStr) {
            // Returning false reports the message as unhandled, and SendEventMessage passes that
            // result back to its caller.
            return false;
        }
    }
}
