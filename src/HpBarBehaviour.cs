/*
 * Draws a layered health bar from four child Images, each clipped by a ClipSlider. The integer
 * part of the value picks a sprite layer, with one whole unit being one full bar, and the fraction
 * is that layer's fill. When the value drops for the same aoi id, two extra strips drawn with
 * _bar_anim mark the lost span and shrink toward the new value after delay, over duration.
 * SetValue and OnEnable set the target, LateUpdate advances _cur_value, and UpdateUI fills the
 * shared s_bar_values through CalculateBarValues and then applies it. ClearResource and
 * LoadResource swap the sprite references for ids and back.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HpBarBehaviour : UIBehaviour, IResourceOwner
{
    /// <summary>
    /// One drawn layer: index is the bar unit (sprite layer) and left/right are the clipped span as
    /// fractions of the bar, so an entry with a negative index or an empty span is hidden.
    /// </summary>
    private struct BarValue
    {
        public int index;
        public float left;
        public float right;

        public void Set(int index, float left, float right)
        {
            this.index = index;
            this.left = left;
            this.right = right;
        }

        public void Clear()
        {
            // Only the index is reset, which makes Valid false whatever left and right still hold.
            index = -1;
        }

        public bool Valid
        {
            get
            {
                return index >= 0 && right > left;
            }
        }
    }

    [SerializeField]
    float _value = 0;
    [SerializeField]
    Sprite _bar_anim;
    [SerializeField]
    Sprite[] _bar_list;

    [HideInInspector]
    [SerializeField]
    string _bar_anim_id;
    [HideInInspector, SerializeField]
    string[] _bar_list_id;

    [NonSerialized]
    int _state = 0; //0:undo, 1:ok, 2:fail
    Image[] _image_list;
    ClipSlider[] _slider_list;
    private float _start_value;
    private float _time_start;
    private int _aoi_id;
    public float duration = 0.2f;
    public float delay = 0.2f;

    /// <summary>
    /// Shared by all bars; CalculateBarValues writes all four entries each call and UpdateUI reads
    /// them straight after, so nothing from another bar is used.
    /// </summary>
    static BarValue[] s_bar_values = new BarValue[4];

    bool InitComponents()
    {
        if (_state == 0)
        {
            _image_list = GetComponentsInChildren<Image>();
            _slider_list = GetComponentsInChildren<ClipSlider>();
            // Image i is paired with ClipSlider i by hierarchy order, and slots 0 to 3 must match
            // the layer meanings in CalculateBarValues.
            if (_image_list.Length != 4 || _slider_list.Length != 4)
            {
                _state = 2;
            }
            else
            {
                _state = 1;
            }
        }
        return _state == 1;
    }

    public void SetValue(int aoi_id, float value)
    {
        bool play_anim = true;
        // A new aoi id means the bar shows a different target, so its value is applied at once
        // instead of animating from the old target's value.
        if (_aoi_id != aoi_id)
        {
            _aoi_id = aoi_id;
            play_anim = false;
        }
        if (_value != value)
        {
            _value = value;
            PlayAnim(play_anim);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        PlayAnim(false);
    }

    private void PlayAnim(bool play_anim)
    {
        if (_value < 0)
        {
            _value = 0;
        }

        // Only a drop animates; a rise, and the first value after _cur_value's initial -1, snaps.
        if (_cur_value < _value)
        {
            play_anim = false;
        }

        if (play_anim)
        {
            _start_value = _cur_value;
            // For example, with delay 0.2 and duration 0.2, a drop from 3.5 to 2.0 holds the lost
            // strip at 3.5 for 0.2 s, then shrinks it to 2.0 over the next 0.2 s.
            _time_start = Time.time + delay;
        }
        else
        {
            _cur_value = _value;
        }

        UpdateUI();
    }

    float _cur_value = -1;

    void LateUpdate()
    {
        // Lerp at rate 1 returns exactly _value, so this equality check ends the animation.
        if (_cur_value == _value)
        {
            return;
        }
        float now = Time.time;
        if (now <= _time_start)
        {
            return;
        }
        float delta = now - _time_start;
        float rate = Mathf.Clamp01(delta / duration);
        _cur_value = Mathf.Lerp(_start_value, _value, rate);
        UpdateUI();
    }

    void UpdateUI()
    {
        if (!InitComponents())
        {
            return;
        }

        CalculateBarValues(_value, _cur_value);

        for (int i = 0; i < 4; i++)
        {
            BarValue v = s_bar_values[i];
            Image img = _image_list[i];
            ClipSlider slider = _slider_list[i];

            if (!v.Valid)
            {
                img.enabled = false;
                continue;
            }

            Sprite spr;
            // Layers 0 and 1 cycle through _bar_list by unit number; vs[0] can have index -1
            // (value below 1), but Valid hides it before the modulo.
            if (i < 2)
            {
                spr = _bar_list[v.index%_bar_list.Length];
            }
            else
            {
                spr = _bar_anim;
            }

            img.enabled = true;
            img.sprite = spr;
            slider.SetValues(v.left, v.right);
        }
    }

    /// <summary>
    /// Example with value 2.3 and ani_value 3.6: frame0 3, frame1 2, rate0 0.6, rate1 0.3, giving
    /// vs[3] (3, 0 to 0.6), vs[2] (2, 0.3 to 1), vs[1] (2, 0 to 0.3) and vs[0] (1, full). An exact
    /// integer value such as 2.0 leaves vs[1] empty and vs[0] full.
    /// </summary>
    static void CalculateBarValues(float value, float ani_value)
    {
        BarValue[] vs = s_bar_values;

        int frame0 = Mathf.FloorToInt(ani_value);
        int frame1 = Mathf.FloorToInt(value);

        float rate0 = ani_value - frame0;
        float rate1 = value - frame1;

        if (ani_value > value)
        {
            if (frame0 > frame1)
            {
                vs[3].Set(frame0, 0, rate0);
            }
            else if (frame0 == frame1)
            {
                vs[3].Set(frame0, rate1, rate0);
            }

            // When the lost span covers more than two units, only the top unit and the one below
            // it are drawn; for example, 5.5 to 2.3 shows unit 5 up to 0.5 and unit 4 full.
            int f = frame0 - 1;
            if (f > frame1)
            {
                vs[2].Set(f, 0, 1);
            }
            else if (f == frame1)
            {
                vs[2].Set(f, rate1, 1);
            }
            else
            {
                vs[2].Clear();
            }
        }
        else
        {
            vs[3].Clear();
            vs[2].Clear();
        }

        vs[1].Set(frame1, 0, rate1);
        vs[0].Set(frame1 - 1, 0, 1);
    }

    /// <summary>
    /// Ids are always recorded, and references are only nulled when IsDoClear is set; LoadResource
    /// rebuilds _bar_list from these ids, so it depends on ClearResource having run first.
    /// </summary>
    public void ClearResource(IResourceSaver saver)
    {
        _bar_anim_id = saver.SpriteToId(_bar_anim);
        _bar_list_id = new string[_bar_list.Length];
        for (int i = 0; i < _bar_list.Length; i++)
        {
            _bar_list_id[i] = saver.SpriteToId(_bar_list[i]);
        }
        if (saver.IsDoClear)
        {
            _bar_anim = null;
            for (int i = 0; i < _bar_list.Length; i++)
            {
                _bar_list[i] = null;
            }
        }
    }

    public void LoadResource(IResourceLoader loader)
    {
        _bar_anim = loader.SpriteFromId(this, _bar_anim_id);
        _bar_list = new Sprite[_bar_list_id.Length];
        for (int i = 0; i < _bar_list_id.Length; i++)
        {
            _bar_list[i] = loader.SpriteFromId(this, _bar_list_id[i]);
        }
    }
}
