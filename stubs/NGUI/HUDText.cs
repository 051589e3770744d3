// Stand-in for the HUD Text add-on's HUDText: floating labels that rise and fade, plus one fixed text (studio additions).
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    private class Entry
    {
        public UILabel label;
        public float age;
        public float stay;
        public bool rises;
    }

    /// <summary>
    /// The timings are fixed here; NGUI's HUDText drives the offset, fade and scale of each entry
    /// with editable animation curves.
    /// </summary>
    private const float fadeDuration = 1f;
    private const float riseSpeed = 40f;

    private readonly List<Entry> entries = new List<Entry>();

    public void Add(object obj, Color c, float stayDuration)
    {
        AddEntry(obj != null ? obj.ToString() : "", c, stayDuration, true);
    }

    public void SetText(string text, Color c, float duration)
    {
        Hide();
        AddEntry(text, c, duration, false);
    }

    public void UpdateText(string text)
    {
        if (entries.Count > 0)
        {
            entries[entries.Count - 1].label.text = text;
        }
    }

    public void Hide()
    {
        foreach (Entry e in entries)
        {
            RemoveLabel(e);
        }
        entries.Clear();
    }

    private void AddEntry(string text, Color c, float stay, bool rises)
    {
        UILabel label = NGUITools.AddChild<UILabel>(gameObject);
        label.text = text;
        label.color = c;
        label.depth = entries.Count;
        entries.Add(new Entry { label = label, stay = stay, rises = rises });
    }

    private void Update()
    {
        float delta = Time.unscaledDeltaTime;
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            Entry e = entries[i];
            e.age += delta;
            if (e.label == null || e.age >= e.stay + fadeDuration)
            {
                RemoveLabel(e);
                entries.RemoveAt(i);
                continue;
            }
            if (e.rises)
            {
                e.label.cachedTransform.localPosition = new Vector3(0f, riseSpeed * e.age, 0f);
            }
            e.label.alpha = e.age <= e.stay ? 1f : 1f - (e.age - e.stay) / fadeDuration;
        }
    }

    private static void RemoveLabel(Entry e)
    {
        if (e.label != null)
        {
            e.label.gameObject.SetActive(false);
            Destroy(e.label.gameObject);
        }
    }

    private void OnDisable()
    {
        Hide();
    }
}
