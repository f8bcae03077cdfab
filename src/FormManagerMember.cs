/*
 * Indexes every object beneath the form by name when it wakes, and shows, hides and destroys the
 * form. Show stores the parameters and makes the form visible through setVisible. setVisible plays
 * the form's Animation forward or in reverse when asked and one exists; otherwise it switches the
 * object on or off. CloseAlways marks the form closing, then a coroutine hosted on the FormManager
 * hides the form and destroys it once it is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A form's objects by name, and its showing and closing.
/// </summary>
public class FormManagerMember : MonoBehaviour
{
    /// <summary>
    /// Keyed by object name, so when two descendants share a name, the one visited later in AddTree
    /// replaces the earlier one.
    /// </summary>
    private Dictionary<string, GameObject> mMembers = new Dictionary<string, GameObject>();
    private Dictionary<string, string> mParams;

    /// 正在关闭
    public bool IsClosing;

    /// CloseAlways: destroyed when closed
    private bool mDestroying;

    void Awake()
    {
        AddTree(transform);
    }

    /// <summary>
    /// Depth first: each child is added before its own children. The form's own object is never
    /// added.
    /// </summary>
    private void AddTree(Transform t)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject child = t.GetChild(i).gameObject;
            addMember(ref child);
            AddTree(child.transform);
        }
    }

    public void addMember(ref GameObject go)
    {
        mMembers[go.name] = go;
    }

    public void removeMember(GameObject go)
    {
        // Iterates a copy, because removing from the dictionary while enumerating it would throw.
        // Every name mapped to go is removed.
        foreach (KeyValuePair<string, GameObject> kv in new List<KeyValuePair<string, GameObject>>(mMembers))
            if (ReferenceEquals(kv.Value, go))
                mMembers.Remove(kv.Key);
    }

    /// <summary>
    /// Drops the members that have been destroyed.
    /// </summary>
    public void checkAndRemoveInvalidMember()
    {
        // Unity's overloaded == makes a destroyed object compare equal to null, so this catches
        // members destroyed elsewhere.
        foreach (KeyValuePair<string, GameObject> kv in new List<KeyValuePair<string, GameObject>>(mMembers))
            if (kv.Value == null)
                mMembers.Remove(kv.Key);
    }

    public GameObject getMember(string name)
    {
        GameObject go;
        return mMembers.TryGetValue(name, out go) ? go : null;
    }

    public GameObject getMemberChild(string member, string child)
    {
        GameObject go = getMember(member);
        if (go == null)
            return null;
        // child may be a path below the member, such as "a/b".
        Transform t = go.transform.Find(child);
        return t == null ? null : t.gameObject;
    }

    public void Show(Dictionary<string, string> param)
    {
        mParams = param;
        setVisible(true, false);
    }

    public void setVisible(bool show, bool playAnime)
    {
        Animation anim = GetComponent<Animation>();
        if (show)
        {
            // Showing clears IsClosing, except for a form CloseAlways is destroying, which stays
            // marked closing.
            IsClosing = mDestroying;
            gameObject.SetActive(true);
            if (playAnime && anim != null)
                ActiveAnimation.Play(anim, null, AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
        }
        else if (playAnime && anim != null)
            ActiveAnimation.Play(anim, null, AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the form and destroys it at the end of the frame, or when its close animation ends.
    /// </summary>
    public void CloseAlways()
    {
        // A second call returns here, so only one destroy coroutine runs.
        if (mDestroying)
            return;
        mDestroying = IsClosing = true;
        // Hosted on the FormManager, because hiding deactivates this object, and that would stop a
        // coroutine running on it.
        FormManager.Ins().StartCoroutine(CloseThenDestroy());
    }

    private IEnumerator CloseThenDestroy()
    {
        Animation anim = GetComponent<Animation>();
        setVisible(false, anim != null);
        // Waits frame by frame while the form stays active, such as while its reverse animation
        // plays until it disables the form. The loop also stops if the form was destroyed
        // elsewhere.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (this && gameObject.activeSelf);
        // Skips Destroy when the form is already gone.
        if (this)
            Destroy(gameObject);
    }
}
