using System.Collections.Generic;
using System.Text;

namespace TeldaRel.Scene
{
    /// <summary>
    /// The way back: the stack of things the back key closes (dialogs, inner scenes...) and the
    /// scenes ("levels") the player came through. The back key closes the top element, or, with
    /// none open, goes back to the scene before.
    /// </summary>
    public static class HistoryManager
    {
        private static readonly List<IBackKeyAcceptable> backableElemStack = new List<IBackKeyAcceptable>();

        private static readonly List<string> levelStack = new List<string>();

        /// <summary> The elements, bottom first; the last is the top. </summary>
        public static IList<IBackKeyAcceptable> BackableElemStack
        {
            get { return backableElemStack.AsReadOnly(); }
        }

        public static void PushBackableElem(IBackKeyAcceptable elem)
        {
            backableElemStack.Add(elem);
        }

        /// <summary> Takes the top element off; null when there is none. </summary>
        public static IBackKeyAcceptable PopBackableElem()
        {
            IBackKeyAcceptable top = PeekBackableElem();
            if (top != null)
            {
                backableElemStack.RemoveAt(backableElemStack.Count - 1);
            }
            return top;
        }

        /// <summary> The top element; null when there is none. </summary>
        public static IBackKeyAcceptable PeekBackableElem()
        {
            return backableElemStack.Count > 0 ? backableElemStack[backableElemStack.Count - 1] : null;
        }

        /// <summary> Takes the element off wherever it stands (its top-most place). </summary>
        public static void RemoveBackableElem(IBackKeyAcceptable elem)
        {
            int index = backableElemStack.LastIndexOf(elem);
            if (index >= 0)
            {
                backableElemStack.RemoveAt(index);
            }
        }

        public static void PopAllBackableElem()
        {
            backableElemStack.Clear();
        }

        /// <summary> Notes a scene the player leaves, to come back to it. </summary>
        public static void PushLevel(string levelName)
        {
            levelStack.Add(levelName);
        }

        /// <summary> The scene to go back to; string.Empty when there is none. </summary>
        public static string PeekLevel()
        {
            return levelStack.Count > 0 ? levelStack[levelStack.Count - 1] : string.Empty;
        }

        public static string PopLevel()
        {
            string level = PeekLevel();
            if (levelStack.Count > 0)
            {
                levelStack.RemoveAt(levelStack.Count - 1);
            }
            return level;
        }

        /// <summary>
        /// The back key: the top element's Back, or, with none, a switch back to the scene before,
        /// with the transition parameters (the scene parameter, then the transition prefab's name).
        /// </summary>
        public static void ProcessBackKey(params object[] transitionParameters)
        {
            IBackKeyAcceptable top = PeekBackableElem();
            if (top != null)
            {
                top.Back();
                return;
            }

            if (levelStack.Count == 0 || SceneSwitchManager.IsSceneSwitching)
            {
                return;
            }
            object parameter = (transitionParameters != null && transitionParameters.Length > 0) ? transitionParameters[0] : null;
            string transitionPrefabName = (transitionParameters != null && transitionParameters.Length > 1) ? transitionParameters[1] as string : null;
            SceneSwitchManager.SwitchBack(PopLevel(), parameter, transitionPrefabName);
        }

        /// <summary> Logs both stacks. </summary>
        public static void Dump()
        {
            var text = new StringBuilder("HistoryManager levels: ");
            text.Append(string.Join(" > ", levelStack.ToArray()));
            text.Append(" / back key elements: ");
            foreach (IBackKeyAcceptable elem in backableElemStack)
            {
                text.Append(elem).Append(' ');
            }
            UnityEngine.Debug.Log(text.ToString());
        }
    }
}
