// Stand-in for Unity UI (Button, Toggle, Image) and TextMeshPro (TMP_Text, TMP_InputField), written from
// the game's callers: plain components that hold what the screen would show. Unity.Collections and
// Unity.Mathematics are named by the game's usings only.
using System;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            event Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void RemoveAllListeners() => listeners = null;
            public void Invoke() => listeners?.Invoke();
        }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public class Image : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }
}

namespace Unity.Collections { }
namespace Unity.Mathematics { }
