/*
 * Builds panels from prefabs under Resources UI/, gives each a LuaUiPanel with its arguments and
 * parent, and keeps a list of children for each parent. In Awake a panel indexes its named
 * descendants in UIComponents and sends every button's click to BtnClick. Show and Hide toggle the
 * object, and Close destroys it.
 */
using System.Collections.Generic;
using EvroVio.Lua;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVio.UI
{
    public class UiPanel : BaseBehaviour
    {
        public object[] Args;
        public UiPanel ParentPanel;
        public Dictionary<string, GameObject> UIComponents = new Dictionary<string, GameObject>();
        private readonly List<UiPanel> childPanels = new List<UiPanel>();

        /// <summary>
        /// Collects the named parts at any depth (the first of a name wins) and hooks up their buttons.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            foreach (Transform part in GetComponentsInChildren<Transform>(true))
            {
                if (part != transform)
                {
                    UIComponents.TryAdd(part.name, part.gameObject);
                }
            }
            foreach (Button button in GetComponentsInChildren<Button>(true))
            {
                GameObject btn = button.gameObject;
                // Each listener captures its own button's object, so BtnClick can tell which
                // button was pressed.
                button.onClick.AddListener(() => BtnClick(btn));
            }
        }

        public virtual void BtnClick(GameObject btn)
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Close(bool isAssetBundle = true)
        {
            // Destroy takes effect at the end of the frame and takes the children with it. The
            // parent's childPanels entry then compares equal to null, and GetChildPanel and
            // HideAllChildPanel skip such entries.
            Destroy(gameObject);
        }

        /// <summary>
        /// Opens the layout "UI/name" at the top level; its Lua script has the same name.
        /// </summary>
        public static UiPanel NewPanel(string name, object[] args)
        {
            return Open(name, args, null);
        }

        public UiPanel NewChildPanel(string name, object[] args)
        {
            UiPanel panel = Open(name, args, this);
            childPanels.Add(panel);
            return panel;
        }

        public UiPanel GetChildPanel(string name)
        {
            return childPanels.Find(panel => panel != null && panel.name == name);
        }

        public void HideAllChildPanel()
        {
            foreach (UiPanel panel in childPanels)
            {
                if (panel != null)
                {
                    panel.Hide();
                }
            }
        }

        private static UiPanel Open(string name, object[] args, UiPanel parent)
        {
            GameObject obj = Instantiate(SResources.Load<GameObject>("UI/" + name), parent == null ? null : parent.transform);
            // The name has no "(Clone)" suffix, because GetChildPanel matches on the bare layout
            // name.
            obj.name = name;
            // While the object is inactive, LuaUiPanel's Awake and OnEnable cannot run. They wait
            // for SetActive(true), by which time Args and ParentPanel are set.
            obj.SetActive(false);
            LuaUiPanel panel = obj.AddComponent<LuaUiPanel>();
            panel.Args = args;
            panel.ParentPanel = parent;
            obj.SetActive(true);
            return panel;
        }
    }
}
