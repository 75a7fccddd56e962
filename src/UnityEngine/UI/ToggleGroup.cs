/*
 * Coordinates a set of Toggle components as a single-choice or multiple-choice group, and
 * remembers the last single choice across disable and enable. Toggles add and remove themselves
 * through RegisterToggle and UnregisterToggle, and route their changes into SetToggleValue.
 * SetToggleValue checks canChange, asks listeners through a cancelable PreChange broadcast,
 * applies the new states with Toggle.SetDirect, then fires onChanged and a Change broadcast. On
 * disable, SaveSelection stores the last choice as a position or a name in a static map keyed by
 * the GameObject. On enable, RestoreSelection reads that entry back once, or falls back to the
 * first toggle when a selection is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Toggle Group", 36)]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff = false;
        /// <summary>
        /// Not serialized, so it is true on every new instance until code changes it.
        /// </summary>
        [System.NonSerialized]
        private bool m_SelectDefault = true;

        public bool selectDefault
        {
            get { return m_SelectDefault; }
            set { m_SelectDefault = value; }
        }

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        /// <summary>
        /// A default choice is forced only when the group requires one to stay on; with switch-off
        /// allowed, an empty group stays empty.
        /// </summary>
        public bool NeedSelectDefault { get { return selectDefault && !allowSwitchOff; } }

        protected ToggleGroup()
        { }
        [SerializeField]
        private bool m_AllowMultiSelect = false;
        /// <summary>
        /// When false, SetToggleValue ignores every change routed from a toggle. SetAllTogglesOn
        /// and SetAllTogglesOff call SetDirect themselves and still apply.
        /// </summary>
        [SerializeField]
        private bool m_CanChange = true;
        [SerializeField]
        private SelectionSaveMode m_SaveMode;

        public bool allowMultiSelect
        {
            get { return m_AllowMultiSelect; }
            set { m_AllowMultiSelect = value; }
        }

        public bool canChange
        {
            get { return m_CanChange; }
            set { m_CanChange = value; }
        }

        internal SelectionSaveMode saveMode
        {
            get { return m_SaveMode; }
            set { m_SaveMode = value; }
        }

        /// <summary>
        /// Filled only by toggles while they are active. The order is registration order, which is
        /// the position used by the index methods and by ByIndex saving.
        /// </summary>
        private List<Toggle> m_Toggles = new List<Toggle>();

        [Serializable]
        public class ToggleGroupEvent : UnityEvent { }
        /// <summary>
        /// Invoked once per accepted change, from a click or from code, after the toggles hold
        /// their new values.
        /// </summary>
        public ToggleGroupEvent onChanged = new ToggleGroupEvent();

        /// 之前选项的索引号，用于存储
        private int _last_sel_index = -1;
        /// 之前选项的Item Name，用于存储
        private string _last_sel_name;
        /// <summary>
        /// 本次改变是否时鼠标点击触发的，这个属性在触发onChanged事件时才有效
        /// </summary>
        public bool ChangeFromClick { get; private set; }
        /// <summary>
        /// Change事件触发的总次数
        /// </summary>
        public int ChangeCount { get; private set; }

        /// <summary> 选项总数 </summary>
        public int ToggleCount { get { return m_Toggles.Count; } }

        protected override void OnEnable()
        {
            base.OnEnable();

            // 这个事件要比Unity标准的OnEnable事件提前
            FireBroadcastEvent("InitComp", null);

            // InitCompEvent中可能会修改组件属性
            // 开头加入InitCompEvent事件是为了解决OnEnable时间过早的不方便，此时组件属性还未初始化
            // 但是事件可能会嵌套，如UI上能看到效果的事件不适合放在这儿处理
            RestoreSelection();
        }


        protected override void OnDisable()
        {
            // 在这儿保存是为了后续扩展方便，暂未找到有OnDisable但没OnEnable的场景
            SaveSelection();            
            base.OnDisable();
        }


        /// <summary>
        /// Shared by all groups and kept across enable and disable; maps a key to the saved index
        /// text or name. An entry stays until it is restored successfully or ClearSelectionHistory
        /// runs.
        /// </summary>
        static Dictionary<string, string> s_sel_map = new Dictionary<string, string>();

        void ValidateToggleIsInGroup(Toggle toggle)
        {
            // A toggle must be registered, and so active, before its value is set through the
            // group; otherwise this throws.
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", new object[] { toggle, this }));
        }

        /// <summary>
        /// <param name="is_click">用户点击触发的</param>
        /// </summary>
        internal void SetToggleValue(Toggle toggle, bool value, bool is_click)
        {
            ValidateToggleIsInGroup(toggle);

            // A locked group drops the change: the toggle keeps its old value and no events fire.
            if (!m_CanChange)
                return;

            if (m_AllowMultiSelect) // 多选还是单选
            {
                if (!FirePreChange(toggle, is_click))
                    return;
                toggle.SetDirect(value, is_click);
            }
            else
            {
                if (!FirePreChange(toggle, is_click))
                    return;

                // Turning one toggle on first turns every other member off. Turning one off leaves
                // the rest alone, so a change from code can leave a single-choice group empty.
                if (value)
                {
                    //选择新的，取消旧的
                    for (int i = 0; i < m_Toggles.Count; ++i)
                    {
                        // SetDirect skips members that are already off, so only the previous
                        // selection raises onValueChanged.
                        if (m_Toggles[i] != toggle)
                            m_Toggles[i].SetDirect(false, is_click);
                    }
                }
                toggle.SetDirect(value, is_click);
                // Recorded even when value is false, so the saved choice is the last toggle
                // touched, not necessarily one that is on.
                _last_sel_index = m_Toggles.IndexOf(toggle);
                _last_sel_name = toggle.name;
            }
            // Reached from both branches, once per accepted change, even when several toggles
            // flipped.
            FireChange(toggle, is_click);
        }

        bool FirePreChange(Toggle toggle, bool is_click)
        {
            if (is_click)
            {
                var e = GetUIEventData();
                e.item = toggle;
                FireBroadcastEvent("PreChange", e);
                if (e.canceled)
                    return false;
            }
            return true;
        }

        private void FireChange(Toggle toggle, bool is_click)
        {
            // Set before onChanged is invoked so handlers see this change's source. ChangeCount
            // counts every change, click or not.
            ChangeFromClick = is_click;
            ChangeCount++;
            onChanged.Invoke();

            // 只要有一个是由点击触发的，就认为有点击导致的changed事件
            if (is_click)
            {
                // Programmatic changes fire only onChanged, not this broadcast.
                var e = GetUIEventData();
                e.item = toggle;
                FireBroadcastEvent("Change", e);
            }
        }

        /// <summary>
        /// Remove toggle from the collection.
        /// </summary>
        public void UnregisterToggle(Toggle toggle)
        {
            // Removing a toggle that is not registered does nothing.
            if (m_Toggles.Contains(toggle))
                m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// Add toggle to the collection.
        /// </summary>
        public void RegisterToggle(Toggle toggle)
        {
            // Duplicates are skipped. A toggle that re-registers after being disabled is appended
            // at the end, which shifts index-based positions.
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        /// <summary>
        /// Are any of the toggles on?
        /// </summary>

        public bool AnyTogglesOn()
        {
            return m_Toggles.Find(x => x.isOn) != null;
        }

        /// <summary>
        /// Returns the toggles in this group that are active.
        /// </summary>
        public IEnumerable<Toggle> ActiveToggles()
        {
            // Lazily evaluated, so it reflects the states at the time of enumeration.
            return m_Toggles.Where(x => x.isOn);
        }

        public List<Toggle> GetAllToggles()
        {
            // Returns the live list, so changes made by the caller alter the group's membership.
            return m_Toggles;
        }

        /// <summary>
        /// Bypasses canChange, PreChange and the single-choice rule. Fires one onChanged with no
        /// click and does not update the saved selection.
        /// </summary>
        public void SetAllTogglesOn()
        {
            bool is_click = false;
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                m_Toggles[i].SetDirect(true, is_click);
            }
            FireChange(null, is_click);
        }

        /// <summary>
        /// Like SetAllTogglesOn, this ignores allowSwitchOff and leaves the saved selection as it
        /// was.
        /// </summary>
        public void SetAllTogglesOff()
        {
            bool is_click = false;
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                m_Toggles[i].SetDirect(false, is_click);
            }
            FireChange(null, is_click);
        }

        /// <summary>
        /// Matches GameObject names, and only the first match is set. Setting goes through isOn, so
        /// a single-choice group deselects the others. With no match, nothing happens.
        /// </summary>
        public void SelectItemById(string id)
        {
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].name == id)
                {
                    m_Toggles[i].isOn = true;
                    break;
                }
            }
        }

        public void SelectItemByIndex(int index)
        {
            // Out-of-range indices, including -1, are ignored.
            if (index >= 0 && index < m_Toggles.Count)
            {
                m_Toggles[index].isOn = true;
            }
        }

        public string GetSelectedItemId()
        {
            var toggle = GetFirstSelected();
            // Uses Unity's object truth test, so no selection gives null.
            return toggle ? toggle.name : null;
        }


        public int GetSelectedItemIndex()
        {
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].isOn)
                    return i;
            }
            return -1;
        }

        public int GetSelectedItemCount()
        {
            int count = 0;
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].isOn)
                    count++;
            }
            return count;
        }

        public IEnumerable<Toggle> GetSelectedItemList()
        {
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].isOn)
                    yield return m_Toggles[i];
            }
        }

        public IEnumerable<int> GetSelectedIndexList()
        {
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].isOn)
                    yield return i;
            }
        }

        public Toggle GetSelectedItem()
        {
            return GetFirstSelected();
        }

        public object GetSelectedItemData()
        {
            var toggle = GetFirstSelected();
            return toggle ? toggle.data : null;
        }

        public Toggle GetFirstSelected()
        {
            for (int i = 0; i < m_Toggles.Count; ++i)
            {
                if (m_Toggles[i].isOn)
                    return m_Toggles[i];
            }
            return null;
        }

        public bool HasSelection()
        {
            for (int i = 0; i < m_Toggles.Count; i++)
            {
                if (m_Toggles[i].isOn)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 保存选择状态
        /// </summary>
        public void SaveSelection()
        {
            string val, key;
            // None never saves. ByIndex skips when no choice was ever recorded (-1); any other
            // mode stores the last toggled name.
            if (m_SaveMode == SelectionSaveMode.None)
                return;
            if (m_SaveMode == SelectionSaveMode.ByIndex)
            {
                if (_last_sel_index < 0)
                    return;
                val = _last_sel_index.ToString();
            }
            else
            {
                if (_last_sel_name == null)
                    return;
                val = _last_sel_name;
            }
            // The key comes from ugui_ext.GetUniKeyByPath for this GameObject, so groups that
            // produce the same key share one entry.
            key = ugui_ext.GetUniKeyByPath(gameObject);
            // Overwrites any earlier entry for the key.
            s_sel_map[key] = val;
            Log.LogUI("SaveSelection, name:{0}, key:{1}, value:{2}, count:{3}", name, key, val, m_Toggles.Count);
        }
        /// <summary>
        /// 还原之前保存的选择状态
        /// </summary>
        public void RestoreSelection()
        {
            if (m_SaveMode == SelectionSaveMode.None)
                return;            
            // A toggle that is already on wins over the saved state, and the saved entry then
            // stays in the map.
            if (AnyTogglesOn())
            {
                Log.LogUI("RestoreSelection, name:{0}, has toggle on", name);
                return;
            }
            var key = ugui_ext.GetUniKeyByPath(gameObject);
            string val_str = null;
            Toggle to_set = null;
            if (s_sel_map.TryGetValue(key, out val_str))
            {
                if (m_SaveMode == SelectionSaveMode.ByIndex)
                {
                    int val = 0;
                    // Unparsable text leaves val at 0, which selects the first toggle. Example: a
                    // saved "2" with three toggles selects m_Toggles[2]; with two toggles nothing
                    // matches and the entry is kept.
                    int.TryParse(val_str, out val);
                    if (val >= 0 && val < m_Toggles.Count)
                    {
                        to_set = m_Toggles[val];
                    }                    
                }
                else if (m_SaveMode == SelectionSaveMode.ByName)
                {
                    for(int i=0;i<m_Toggles.Count;i++)
                    {
                        if (m_Toggles[i].name == val_str)
                        {
                            to_set = m_Toggles[i];
                            break;
                        }
                    }
                }
                //找到有效的选项才删除记录
                if (to_set != null)
                    s_sel_map.Remove(key);
            }
            if (to_set)
            {
                Log.LogUI("RestoreSelection, name:{0}, toggle:{1}, index:{2}, count:{3}", name, to_set, m_Toggles.IndexOf(to_set), m_Toggles.Count);
                // Set through isOn, so the single-choice handling, onChanged and the recorded last
                // choice all apply as a programmatic change.
                to_set.isOn = true;
            }
            else if (NeedSelectDefault)
            {
                // Falls back to the first registered toggle; with no toggles, SelectItemByIndex
                // does nothing.
                Log.LogUI("RestoreSelection, name:{0}, select first, count:{1}, value:{2}, key:{3}", name, m_Toggles.Count, val_str, key);
                SelectItemByIndex(0);
            }
            else
            {
                Log.LogUI("RestoreSelection, name:{0}, nothing!", name);
            }
        }

        /// <summary>
        /// 清除保存的状态记录，场景切换时需调用此方法
        /// </summary>
        public static void ClearSelectionHistory()
        {
            // Affects every group. Groups enabled afterwards find no entry and use their default.
            s_sel_map.Clear();
        }
    }
}
