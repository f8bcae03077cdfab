/*
 * Gives Lua scripts a set of static C# functions that act on one UI form and the NGUI widgets
 * inside it. SetupOperater fills a Lua table with the form's name, its GameObject and its
 * FormManager as light userdata, plus one entry per function. Most functions read argument 1 as
 * that table, take its "GameObject" field, resolve a child by name through getChildObject and the
 * form's FormManagerMember, then change a component on it. Button clicks are wired through
 * ObjectUserData entries on each object; OnButtonClick reads these before firing an EventManager
 * event. Delayed or end-of-frame work runs as coroutines started on FormManager.Ins(), and most
 * exceptions are caught and handed to LuaRunner.Assert.
 */
using UniExtensions;
using UniExtensions.Zlib;
using UniLua;
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class UIOperater 
{
    private static Action<GameObject> inputequalcallback;

    /// <summary>
    /// All members are static, so an instance created here carries no state and is not needed to
    /// call any of them.
    /// </summary>
    public UIOperater()
	{
	}

    /// <summary>
    /// 显示界面
    /// param formName form name
    /// </summary>
    public static int Show(ILuaState lua)
    {
        // Argument 1 is the form table built by SetupOperater, not a name string; its "GameObject"
        // field carries the form as light userdata. Most functions below open with the same three
        // steps: GetField, ToUserData(-1), Pop(1).
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void Show(string formName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        // GetField pushed the field value on top of the stack. Popping it restores the stack to
        // just the caller's arguments, so values pushed later for Lua are the only extra entries.
        lua.Pop(1);

        // Lua truthiness applies. A missing or nil second argument reads as false, as does false
        // itself; any other value, including 0, reads as true.
        bool frosh = lua.ToBoolean(2);

        try
        {
            // A fresh empty parameter dictionary is passed on every call, so no parameters can be
            // supplied from Lua through this entry point.
            FormManager.Show(formObj, new Dictionary<string, string>(), frosh);
        }
        catch(Exception ex)
        {
            // Any exception thrown while showing is handed to Assert with a false condition and
            // the exception's ToString text, which includes its stack trace.
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        // The return value is the number of results left on the stack for Lua; 0 means the call
        // yields nothing.
        return 0;
    }

    /// <summary>
    /// 界面隐藏或现实
    /// </summary>
    public static int SetVisible(ILuaState lua)
    {
        // Three arguments are read: the form table, the show flag and a flag passed on as is_play.
        // Both flags follow Lua truthiness, so nil means false.
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void setVisible(GameObject form, bool show_or_hide, bool is_play_anime) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        bool show = lua.ToBoolean(2);
        bool is_play = lua.ToBoolean(3);

        try
        {
            // Visibility is delegated to the form's own FormManagerMember rather than to
            // FormManager. If the form lacks that component, GetComponent yields null and the
            // resulting exception is reported through the catch below.
            formObj.GetComponent<FormManagerMember>().setVisible(show,is_play);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 强制显示一个界面
    /// param formName form name
    /// </summary>
    public static int ShowAlways(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void Show(string formName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        try
        {
            // Unlike Show, this bypasses FormManager.Show and calls the form's
            // FormManagerMember.Show directly with an empty parameter dictionary. It reads no
            // second flag.
            formObj.GetComponent<FormManagerMember>().Show(new Dictionary<string, string>());
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 强制关闭一个界面
    /// param formName form name
    /// </summary>
    public static int CloseAlways(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void CloseAlways(string formName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        try
        {
            // Unlike Close, which goes through FormManager.doClose with a force flag, this calls
            // CloseAlways on the form's own FormManagerMember and takes no extra argument.
            formObj.GetComponent<FormManagerMember>().CloseAlways();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 获取一个form的component或者内部的对象
    /// param formObj form对象
    /// param objName 对象名字，component名字
    /// </summary>
    static GameObject getChildObject(GameObject formObj, string objName)
    {
        // A null form is only logged here. The method does not return, so execution still reaches
        // the GetComponent call below.
        if (formObj == null) Debug.LogError("tForm is null. Get Child Object(" + objName + ")failure");
        // Only the first '/' matters. For "ListPanel/Item3" the index is 9, so the lookup becomes
        // getMemberChild("ListPanel", "Item3"); for "a/b/c" it becomes getMemberChild("a", "b/c").
        var index = objName.IndexOf('/');
        GameObject result;

        FormManagerMember fm = formObj.GetComponent<FormManagerMember>();
        if (fm == null)
        {
            // This is a throw, not an Assert. Callers that resolve children outside their try
            // block let it escape to the Lua call.
            throw new Exception("formObj not have FormManagerMember: getChildObject(" + formObj.name + ", " + objName + ")");
        }

        // The test is index > 0, not >= 0. A name without a slash (index -1) and a name starting
        // with one (index 0, e.g. "/Btn") both go to getMember with the whole string unchanged.
        if (index > 0)
        {
            result = fm.getMemberChild(objName.Substring(0, index), objName.Substring(index + 1));
        }
        else
        {
            result = fm.getMember(objName);
        }
        // Many callers compare this result with null before use and report "not found"; others use
        // it directly.
        return result;
    }

    /// <summary>
    /// 关闭界面
    /// param formName form name
    /// </summary>
    public static int Close(ILuaState lua)
    {
        // Argument 2 is optional; when absent it reads as false and doClose receives false.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void Close(string prefabName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        bool force = lua.ToBoolean(2); //true=关闭ripper false=不关闭ripper

        try
        {
            FormManager.doClose(formObj, force);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 设置按钮是否可用
    /// </summary>
    public static int SetButtonEnable(ILuaState lua)
    {
        // This check requires only the form argument. A missing third argument reads as false and
        // therefore disables the button.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void SetButtonEnable(string prefabName, string gameObjectName, bool isEnable) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        bool isEnable = lua.ToBoolean(3);

        // The child lookup sits outside the try, so an exception from getChildObject, such as a
        // form without FormManagerMember, is not caught here.
        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetButtonEnable(" + formObj.name + ", " + gameObjectName  + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {

            // Nothing happens unless the child carries a UIButton; a toggle without a button is
            // left as it is.
            UIButton commonButton = go.GetComponent<UIButton>();
            if (commonButton)
            {
                commonButton.isEnabled = isEnable;

                // For a child that is both button and toggle, the toggle's activeSprite is also
                // recoloured here to match the new enabled state.
                UIToggle toggle = go.GetComponent<UIToggle>();
                if (toggle)
                {
                    if (isEnable)
                    {
                        // Enabled and checked: the check sprite takes the button's default colour,
                        // and that colour's own alpha decides how it shows.
                        if (toggle.value)
                        {
                            toggle.activeSprite.color = commonButton.defaultColor;
                        }
                        else
                        {
                            // Enabled and unchecked: the default colour is applied first and alpha
                            // is forced to 0 afterwards. Assigning color also sets the alpha
                            // channel, so reversing the two lines would undo the hiding.
                            toggle.activeSprite.color = commonButton.defaultColor;
                            toggle.activeSprite.alpha = 0;
                        }
                    }
                    else
                    {
                        // Disabled: the disabled colour is used and alpha follows the toggle
                        // state, 1 when checked and 0 when not. A disabled checked box therefore
                        // still shows its mark, in the disabled colour.
                        toggle.activeSprite.color = commonButton.disabledColor;
                        toggle.activeSprite.alpha = toggle.value ? 1f : 0f;
                    }
                }
            }

        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 设置按钮是否可用
    /// </summary>
    public static int SetToggle(ILuaState lua)
    {
        // No argument-count check is made here. A missing third argument reads as false and
        // unchecks the toggle.
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        bool target_value = lua.ToBoolean(3);
        

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetToggle(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            UIToggle toggle = go.GetComponent<UIToggle>();
            // A child without UIToggle yields one result, false, and nothing changes.
            if (toggle == null)
            {
                PushToLua.Push(lua, false);
                return 1;
            }

            toggle.value = target_value;

            // On success the single result is true, so Lua can tell a toggle that was set from a
            // child that has none.
            PushToLua.Push(lua, true);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

    /// <summary>
    /// 设置文本
    /// prarm formObj 一个form的对象
    /// prarm gameObjectName 要设置的对象
    /// prarm text 文本
    /// </summary>
    public static int SetText(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetText(string prefabName, string gameObjectName, string text) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        string text = lua.ToString(3);
        // ToString gives null for nil and for values that are neither strings nor numbers, so this
        // check rejects a missing text. A number such as 12 arrives as the string "12".
        LuaRunner.Assert(lua, text != null, "void SetText() #3 param cannot be nil.");

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetText(" + formObj.name + ", "+gameObjectName+") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            //text解义
            text = Helper.EscapLng(text);
            // The text has already gone through Helper.EscapLng before the label is looked up. A
            // child without UILabel returns false as the single result and no label is changed.
            UILabel label = go.GetComponent<UILabel>();
            if (label == null)
            {
                PushToLua.Push(lua, false);
                return 1;
            }
            label.text = text;
            PushToLua.Push(lua, true);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

    /// <summary>
    /// 更新文本（有特效的动态文本更新）
    /// </summary>
    public static int SetLabelSmart(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetLabelSmart(self, string gameObjectName, string text) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        string text = lua.ToString(3);

        // Unlike SetText, there is no null check on the child. If it is missing, go.GetComponent
        // throws inside the try and the exception is reported through Assert.
        GameObject go = getChildObject(formObj, gameObjectName);

        try
        {
            UILabel lbl = go.GetComponent<UILabel>();
            // The missing-component case is raised as an exception so that it travels the same
            // Assert path as any other failure.
            if (lbl == null) throw new Exception("UIOperater.SetLabelSmart: no UILabel component");
            WatchLabel.SetLabelSmart(lbl, text);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 设置进度条的值
    /// param prefabName form名字
    /// param gameObjectName 进度条对象名字
    /// param value 值
    /// param index 第几个进度条。从1开始
    /// </summary>
    public static int SetProgressBar(ILuaState lua)
    {
        // Arguments 1 to 4 are required and argument 5 is optional. When argument 5 is absent, the
        // slider branch below sets the value directly.
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "bool SetProgressBar(string prefabName, string gameObjectName, double value, int index, bool animation = false) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        double value = lua.ToNumber(3);
        // The index is 1-based, and the cast truncates toward zero, so 2.7 selects the second bar.
        int index = (int)lua.ToNumber(4);
        bool animation = false;
        if (lua.GetTop() >= 5)
        {
            animation = lua.ToBoolean(5);
        }

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetProgressBar(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            if (animation)
            {
                //可能会有多个进度改变
                AnimedProcessBar[] bars = go.GetComponents<AnimedProcessBar>();
                // An object may carry several AnimedProcessBar components. With none, the single
                // result is false.
                if (bars.Length == 0)
                {
                    PushToLua.Push(lua, false);
                    return 1;
                }
                // Example: with two bars, index 3 returns false, while index 2 addresses bars[1].
                // An index of 0 or less passes this check, makes the array access throw, and the
                // catch below reports it.
                if (bars.Length < index)
                {
                    PushToLua.Push(lua, false);
                    return 1;
                }

                bars[index - 1].setTargetValue((float)value, 0f, "{0}/{1}");

                PushToLua.Push(lua, true);
            }
            else
            {
                //可能会有多个进度改变
                UISlider[] sliders = go.GetComponents<UISlider>();
                // The same 1-based selection applies to UISlider components when no animation is
                // requested. The value is written straight into the slider.
                if (sliders.Length == 0)
                {
                    PushToLua.Push(lua, false);
                    return 1;
                }
                if (sliders.Length < index)
                {
                    PushToLua.Push(lua, false);
                    return 1;
                }

                sliders[index - 1].value = (float)value; //NGUI, 百分比
                
				// Both branches push true as the one result on success.
				PushToLua.Push(lua, true);
            }
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

    /// <summary>
    /// 是否激活
    /// </summary>
    public static int IsActive(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void IsActive(string prefabName, string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        // The child is used without a null check, so a missing child makes activeSelf throw out of
        // this function. activeSelf reflects only the object's own flag, so a child under an
        // inactive parent can still report true.
        GameObject go = getChildObject(formObj, gameObjectName);
        lua.PushBoolean(go.activeSelf);
        return 1;
    }

    /// <summary>
    /// 设置激活状态
    /// </summary>
    public static int SetActive(ILuaState lua)
    {
        // Argument 3 is the desired active state. Argument 4, if present, is a delay in seconds
        // that applies to buttons.
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetActive(string prefabName, string gameObjectName, int index, bool value) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        bool value = lua.ToBoolean(3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            // A missing child throws instead of asserting. The throw happens before the try, so it
            // is not caught here.
            throw new Exception("void SetActive(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
        }
		
        try
        {
            // Activation happens first, so the object changes state immediately even when a delay
            // is given.
            go.SetActive(value);
            
            //enabled delay
            if (!lua.IsNoneOrNil(4))
            {
                float enableDelay = (float)lua.ToNumber(4);
                UIButton but = go.GetComponent<UIButton>();
                if (but)
                {
                    but.isEnabled = false;
                    // A static class cannot host coroutines, so the FormManager instance runs it
                    // through StartCoroutine. The coroutine stops if that manager's GameObject is
                    // deactivated or destroyed.
                    FormManager.Ins().StartCoroutine(DelayEnableOrDisableButton(go, value, enableDelay));
                }
            }
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }
    #region SetName
    /// <summary>
    /// 设置gameObject 名称name
    /// </summary>
    public static int SetName(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetName(string prefabName, string gameObjectName, string name) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        string name = lua.ToString(3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            // A missing child throws before any change, so no name is altered.
            throw new Exception("void SetActive(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
        }

        go.name = name;
        return 0;
    }
    #endregion

    /// <summary>
    /// 给一个对象添加一个事件
    /// param objName 对象名字
    /// param clickEvent 点击事件
    /// param exdata 附加数据
    /// return
    /// </summary>
    public static int AddCommonEvent(ILuaState lua)
    {
        // Arguments are the form table, the child name, the event name, and a Lua table of extra
        // data that LuaRunner.GetTable converts to a Dictionary.
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void AddButtonClickEvent(string prefabName, string gameObjectName, string event, dictionary exdata) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        string clickEvent = lua.ToString(3);
        Dictionary<object, object> exdata = LuaRunner.GetTable(lua, 4);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "AddCommonEvent failed, object is null, name:" + formObj + "." + gameObjectName);
        }

        try
        {
            // The guard tests "EvtData", the key written by AddButtonClickEvent, not the
            // "CommonEvtData" key written below. An object that already has a click handler is
            // skipped with a log message, while a second AddCommonEvent on the same object
            // overwrites the first.
            if (ObjectUserData.Get(go).ContainsKey("EvtData"))
            {
                UnityEngine.Debug.Log("Dunplicate key EvtData：" + gameObjectName + " " + clickEvent);
                return 0;
            }

            ObjectUserData.Get(go)["CommonEvtData"] = exdata;
            // Only data is stored here; no UIEventListener is set, unlike AddButtonClickEvent.
            ObjectUserData.Get(go)["CommonEvent"] = clickEvent;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 给按钮添加一个按钮事件
    /// param formObj form对象
    /// param buttonName 按钮名字
    /// param buttonEvent 按钮事件
    /// param exdata 附加数据
    /// return
    /// </summary>
    public static int AddButtonClickEvent(ILuaState lua)
    {
        // Argument 5, an enable delay in seconds, is optional and is read further down.
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void AddButtonClickEvent(string prefabName, string gameObjectName, string clickEvent, dictionary exdata) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string clickEvent = lua.ToString(3);
        // Argument 4 must be a Lua table. Anything else, nil included, fails this check before
        // conversion.
        LuaRunner.Assert(lua, lua.Type(4) == LuaType.LUA_TTABLE, "table expected.");
        Dictionary<object, object> exdata = LuaRunner.GetTable(lua, 4);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "AddButtonClickEvent failed, button object is null, name:" + formObj + "." + gameObjectName);
        }

        try
        {
            // Registration happens once per object. While "EvtData" is present, later calls only
            // log and return, so changing the event needs RemoveButtonClickEvent first.
            if (ObjectUserData.Get(go).ContainsKey("EvtData"))
            {
                UnityEngine.Debug.Log("Dunplicate key EvtData：" + gameObjectName + " " + clickEvent);
                return 0;
            }

            // OnButtonClick reads these three entries: the data table passed to the event, the
            // event name it fires, and the form member it asks whether the form is closing.
            ObjectUserData.Get(go)["EvtData"] = exdata;
            ObjectUserData.Get(go)["ClickEvent"] = clickEvent;
            ObjectUserData.Get(go)["FormManagerMember"] = formObj.GetComponent<FormManagerMember>();
            // onClick is assigned, not added to, so any delegate previously set on this listener
            // is replaced by OnButtonClick.
            UIEventListener.Get(go).onClick = OnButtonClick;

            //enabled delay
            if (!lua.IsNoneOrNil(5))
            {
                float enableDelay = (float)lua.ToNumber(5);
                // The delay is stored as a boxed float because OnButtonClick unboxes it with a
                // (float) cast; a boxed double would throw InvalidCastException there. Example:
                // 1.5 disables the button on each click and re-enables it 1.5 seconds later.
                ObjectUserData.Get(go)["EnableDelay"] = enableDelay;
            }
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 删除按钮事件
    /// param formObj form对象
    /// param buttonName 按钮名字
    /// return
    /// </summary>
    public static int RemoveButtonClickEvent(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void RemoveButtonClickEvent(string prefabName, string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        // The lookup sits inside the try, so a form without FormManagerMember is reported instead
        // of escaping.
        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);
            // Only a registered object is touched. "EvtData", "ClickEvent" and the onClick
            // delegate are cleared together, which lets AddButtonClickEvent register it again;
            // other keys stored on the object stay in place.
            if (ObjectUserData.Get(go).ContainsKey("EvtData"))
            {
                ObjectUserData.Get(go).Remove("EvtData");
                ObjectUserData.Get(go).Remove("ClickEvent");
                UIEventListener.Get(go).onClick = null;
            }
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// Waits the given number of seconds in scaled game time, then sets isEnabled to the requested
    /// state. SetActive uses it for either state, and OnButtonClick uses it to re-enable.
    /// </summary>
    static System.Collections.IEnumerator DelayEnableOrDisableButton(GameObject obj, bool enable, float delay)
    {
        yield return new WaitForSeconds(delay);
        UIButton btn = obj.GetComponent<UIButton>();
        btn.isEnabled = enable;
    }

    //处理按钮点击
    static void OnButtonClick(GameObject go)
    {
        // 处于关闭过程中
        FormManagerMember fmm = ObjectUserData.Get(go)["FormManagerMember"] as FormManagerMember;
        // fmm comes from the "FormManagerMember" entry stored by AddButtonClickEvent. Clicks that
        // arrive while that form is closing are dropped, so no event fires from a form on its way
        // out.
        if (fmm.IsClosing)
        {
            UnityEngine.Debug.Log("Click a button on form closing.");
            return;
        }

        // A child with a UIButton is gated by its enabled state, and one without is gated by
        // whether it is itself active. Either failure logs and returns before any event fires.
        UIButton btn = go.GetComponent<UIButton>();
        if (btn)
        {
            //不是激活按钮
            if (!btn.isEnabled)
            {
                UnityEngine.Debug.Log("Click a disabled button.");
                return;
            }
        }
        else
        {
            if (!go.activeSelf)
            {
                UnityEngine.Debug.Log("Click a inactive object.");
                return;
            }
        }


        //获得text input信息
        InputTextInfo inputTextInfo = go.GetComponent<InputTextInfo>();
        // When InputTextInfo is present, each of its inputs is read in order into a string array
        // stored under "Text" in the event data. The Lua handler thus gets the typed texts next to
        // its own extra data. Example: two inputs holding "a" and "b" give evtData["Text"] = {"a",
        // "b"}.
        if (inputTextInfo != null)
        {
            string[] array = new string[inputTextInfo.mInput.Length];
            for (int i = 0; i < inputTextInfo.mInput.Length; i++)
            {
                array[i] = inputTextInfo.GetInputText(i);
            }
            // The stored dictionary itself is changed, not a copy, so the "Text" entry stays in
            // EvtData until the next click overwrites it.
            Dictionary<object, object> evtData = (Dictionary<object, object>)ObjectUserData.Get(go)["EvtData"];
            evtData["Text"] = array;
            ObjectUserData.Get(go)["EvtData"] = evtData;
            // The event receives one argument, the EvtData dictionary. Both branches fire the same
            // event and differ only in whether "Text" was filled first.
            EventManager.Fire(ObjectUserData.GetString(go, "ClickEvent"), new object[] { ObjectUserData.Get(go)["EvtData"] });
        }
        else
        {
            EventManager.Fire(ObjectUserData.GetString(go, "ClickEvent"), new object[] { ObjectUserData.Get(go)["EvtData"] });
        }

        // Unity's overloaded bool conversion turns false once the object has been destroyed. The
        // event handler above may have destroyed it, for instance by closing the form, so this is
        // checked before touching its components again.
        if (go)
        {
            // The delay applies only if AddButtonClickEvent stored one. The button is disabled now
            // and re-enabled after that many seconds.
            if (ObjectUserData.Get(go).ContainsKey("EnableDelay"))
            {
                UIButton but = go.GetComponent<UIButton>();
                but.isEnabled = false;
                float enableDelay = (float)ObjectUserData.Get(go)["EnableDelay"];
                FormManager.Ins().StartCoroutine(DelayEnableOrDisableButton(go, true, enableDelay));
            }
        }

    }

    /// <summary>
    /// 添加一个按钮到列表
    /// param formObj form对象
    /// param tableName table名字
    /// param gameobjectName table中一个控件的名字
    /// param buttonName button名字
    /// return
    /// </summary>
    public static int AddButtonToTable(ILuaState lua)
    {
        // Arguments are the form table, the name of the container child, the prefab name, and
        // argument 4, the name the new instance gets.
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetActive(string prefabName, string gameObjectName, string prefabName, string name) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string prefabName = lua.ToString(3);
        string name = lua.ToString(4);

        try
        {
            GameObject prefab = null;
            if (FormManager.Ins() != null)
            {
                // If prefabName is already a key of FormManager.Ins().formPrefabs, the call
                // returns at once and adds nothing.
                if (FormManager.Ins().formPrefabs.ContainsKey(prefabName))
                {
                    return 0;
                }
                // Without Global.Instance or its AssetBundleMgr, the call logs a warning and
                // returns without adding.
                if (Global.Instance == null || Global.Instance.AssetBundleMgr == null)
                {
                    Debug.LogWarning("Global.Instance is null, FormManager.AddForm: " + prefabName);
                    return 0;
                }
                prefab = Global.Instance.AssetBundleMgr.LoadBundleBlocked<GameObject>(prefabName);
               
                // A failed load throws, and the catch turns it into an Assert whose message
                // includes the prefab name.
                if (prefab == null) throw new Exception("FormManager.AddForm: load Form faild:" + prefabName);
            }
            else
            {
                throw new Exception("FormManager.AddForm: there is no FormManager object in scene.");
            }

            FormManagerMember fm = formObj.GetComponent<FormManagerMember>();
            // NGUITools.AddChild instantiates the prefab as a child of the container resolved
            // through getChildObject. The copy is renamed before fm.addMember receives it, so the
            // member sees the final name.
            GameObject go = NGUITools.AddChild(getChildObject(formObj, gameObjectName), prefab);
            go.name = name;
            fm.addMember(ref go);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }


    /// <summary>
    /// 从列表中移除一个按钮
    /// param formObj form对象
    /// param tableName table名字
    /// param partName 部件名字
    /// return
    /// </summary>
    public static int RemoveButtonFromTable(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void RemoveButtonFromTable(self, string partName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string partName = lua.ToString(2);

        try
        {
            FormManagerMember fm = formObj.GetComponent<FormManagerMember>();

            GameObject part = getChildObject(formObj, partName);
            // The part is destroyed first, and checkAndRemoveInvalidMember runs afterwards to
            // clear entries that no longer point at a valid object.
            NGUITools.Destroy(part);
            fm.checkAndRemoveInvalidMember();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 移除table中所有的部件
    /// param formObj
    /// param tableName
    /// return
    /// </summary>
    public static int RemoveAllButtonFromTable(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void RemoveAllButtonFromTable(self, string partName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string partName = lua.ToString(2);

        try
        {
            GameObject part = getChildObject(formObj, partName);
            Transform partTF = part.transform;
            FormManagerMember fm = formObj.GetComponent<FormManagerMember>();
            List<GameObject> childs = new List<GameObject>();
            // The child count is taken once, before anything is removed.
            int count = partTF.childCount;

            for (int i = 0; i < count; i++)
            {
                // Each child is unregistered and collected during the loop, and destruction waits
                // until the loop ends, so GetChild(i) keeps addressing the original children even
                // if destroying one detaches it. Example: three children are removed from the
                // member list at indices 0, 1 and 2, then all three are destroyed.
                Transform child = partTF.GetChild(i);
                fm.removeMember(child.gameObject);
                childs.Add(child.gameObject);
            }
            childs.ForEach(child =>
            {
                NGUITools.Destroy(child);
            });
            // A final sweep removes any member entries left invalid by the destruction.
            fm.checkAndRemoveInvalidMember();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua,false, ex.ToString());
        }
        return 0;
    }


    /// <summary>
    /// 重置一个Form中的列表
    /// </summary>
    /// <returns></returns>
    public static int RepositionTable(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void RemoveAllButtonFromTable(self, string partName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string partName = lua.ToString(2);

        try
        {
            FormManagerMember fm = formObj.GetComponent<FormManagerMember>();
            // The part is looked up with getMember directly, so getChildObject's "parent/child"
            // path form does not work here. Repositioning is postponed to the end of the frame.
            FormManager.Ins().StartCoroutine(WaitEndOfFrameRepositionTable(fm.getMember(partName)));
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// UIGrid takes precedence: an object with both a UIGrid and a UITable is laid out as a grid,
    /// and one with neither is left alone.
    /// </summary>
    public static System.Collections.IEnumerator WaitEndOfFrameRepositionTable(GameObject go)
    {
        yield return new WaitForEndOfFrame(); //必须要这样 否则UIGrid只能初始化之前的

        if (go.GetComponent<UIGrid>())
        {
            go.GetComponent<UIGrid>().Reposition();
        }
        else if (go.GetComponent<UITable>())
        {
            go.GetComponent<UITable>().Reposition();
        }
    }

    public static System.Collections.IEnumerator WaitEndOfFrameResetScrollViewPosition(GameObject go)
    {
        yield return new WaitForEndOfFrame(); //必须要这样 否则UIGrid只能初始化之前的
        // The scroll view is moved back to zero drag and its position reset, repeating what
        // ResetScrollView already did before the frame ended.
        UIScrollView sv = go.GetComponent<UIScrollView>();
        sv.SetDragAmount(0, 0, false);
        sv.ResetPosition();
    }

    public static System.Collections.IEnumerator WaitEndOfFrameScrollViewMoveToLast(GameObject go)
    {
        yield return new WaitForEndOfFrame(); //必须要这样 否则UIGrid只能初始化之前的
        // The scroll view and grid are searched among the children as well, while the UIPanel is
        // taken from go itself.
        UIScrollView sv = go.GetComponentInChildren<UIScrollView>();
        UIGrid grid = go.GetComponentInChildren<UIGrid>();
        // Only vertical grids are handled; any other arrangement leaves the view as it is.
        if (grid.arrangement == UIGrid.Arrangement.Vertical) //竖排 往下滚
        {
            int count = grid.GetChildList().Count;
            float height = grid.cellHeight * count;
            Vector3 pos = go.transform.localPosition;
            UIPanel panel = go.GetComponent<UIPanel>();
            
            // Example: 10 items with cellHeight 80 give a height of 800. With a panel height of
            // 500, drag_offset is 300 and is passed as the vertical drag amount; when the content
            // fits, the offset is 0 or less and nothing changes.
            float drag_offset = height - panel.height;
            if (drag_offset > 0f)
            {
                sv.SetDragAmount(0, drag_offset, false);
            }
        }
    }

    /// <summary>
    /// /将UIScorView移动至初始位置
    /// </summary>
    /// <returns></returns>
    public static int ResetScrollView(ILuaState lua)
    {
        // The check requires only the form argument; argument 2 names the scroll view child.
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void RemoveAllButtonFromTable(self, string partName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string partName = lua.ToString(2);

        try
        {
            GameObject go = getChildObject(formObj, partName);
            UIScrollView sv = go.GetComponent<UIScrollView>();
            // The position is reset now and again at the end of the frame through
            // WaitEndOfFrameResetScrollViewPosition. Afterwards, any UICenterOnChild below the
            // view is told to recenter.
            sv.SetDragAmount(0, 0, false);
            sv.ResetPosition();
            FormManager.Ins().StartCoroutine(WaitEndOfFrameResetScrollViewPosition(go));

            UICenterOnChild child = go.GetComponentInChildren<UICenterOnChild>();
            if(child != null)
            {
                child.Recenter();
            }
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    #region Add Drag Event
  
    public static int AddDrag(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetActive(string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        // The member is looked up with getMember only, without getChildObject's slash handling.
        GameObject go = formObj.GetComponent<FormManagerMember>().getMember(gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void AddDrag(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            // A UIDragScrollView is added on every call, so calling twice leaves two such
            // components on the object.
            go.AddComponent<UIDragScrollView>();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int RefreshClickMenu(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetActive(string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = formObj.GetComponent<FormManagerMember>().getMember(gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void RefreshClickMenu(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            // If the child has no UIClickMenu, GetComponent returns null and the call throws
            // inside the try, where it is reported.
            go.GetComponent<UIClickMenu>().Refresh();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }
    #endregion

    #region Adjust Component Depth
    /// <summary>
    /// Waits until the end of the current frame, then brings the object forward only if it still
    /// exists, since it may have been destroyed meanwhile.
    /// </summary>
    public static IEnumerator BringForwardSelfNextFrame(GameObject gameObject)
    {
        yield return new WaitForEndOfFrame();
        if(gameObject)
            NGUITools.BringForward(gameObject);
    }

    /// <summary>
    /// change obj's depth & widget depth
    /// </summary>
    /// <returns></returns>
    public static int BringForward(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void BringForward(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            FormManager.Ins().StartCoroutine(BringForwardSelfNextFrame(go));
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int BringForward2(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        // Instead of starting a coroutine here, the child is handed to
        // FormManager.AddBringForwardObjects.
        FormManager.Ins().AddBringForwardObjects(go);

        return 0;
    }

    /// <summary>
    /// 设置一个obj的depth & widget depth offset为另一个obj
    /// </summary>
    /// <returns></returns>
    public static System.Collections.IEnumerator BringForwardOnObjectNextFrame(GameObject gameObject, GameObject parentobj)
    {
        // Example walk: parentobj has no UIWidget but its parent has one with depth 5. The loop
        // stops there and passes 6 (depth + 1) to NGUITools.AdjustDepth for gameObject. The guard
        // above skips all of this if either object was destroyed during the wait.
        yield return new WaitForEndOfFrame();
        if (gameObject && parentobj)
        {
            UIWidget uw = null;
            do
            {
                uw = parentobj.GetComponent<UIWidget>();
                // The step to the parent happens in the same pass as the check, so the walk
                // continues upward until the first object, starting with parentobj itself, that
                // has a UIWidget.
                parentobj = parentobj.transform.parent.gameObject;
            } while (!uw);
            NGUITools.AdjustDepth(gameObject, uw.depth + 1);
        }
    }

    public static int BringForwardOnObject(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        GameObject parentObj = null;
        // Argument 3 names the object to stay above. Both names go through getChildObject, so
        // either may use a "parent/child" path.
        string parentObjName = lua.ToString(3);
        parentObj = getChildObject(formObj, parentObjName);

        if (go == null || parentObj == null)
        {
            LuaRunner.Assert(lua, false, "void BringForwardOnObject(" + formObj.name + ", " + gameObjectName + ") or " + parentObjName + " Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }
        
        try
        {
            // The pair is queued on FormManager with AddBringForwardOnObjects rather than running
            // BringForwardOnObjectNextFrame here.
            FormManager.Ins().AddBringForwardOnObjects(go, parentObj);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 给对象添加DepthOffset组件
    /// </summary>
    /// <returns></returns>
    public static int AddDepthOffset(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        GameObject parentObj = null;
        // When argument 3 is nil or absent, the form itself serves as the parent for the offset.
        if(lua.IsNoneOrNil(3))
            parentObj = formObj;
        else
        {
            string parentObjName = lua.ToString(3);
            parentObj = getChildObject(formObj, parentObjName);
        }

        if (go == null || parentObj == null)
        {
            LuaRunner.Assert(lua, false, "void BringForwardOnObject(" + formObj.name + ", " + gameObjectName + ") or parentObj Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            DepthOffset dp = go.AddComponent<DepthOffset>();
            dp.AlsoAdjustChild = true;
            // Only whether argument 4 is present matters, not its value. Absent or nil updates the
            // offset on enable; any other value, even false, updates it every frame.
            if (lua.IsNoneOrNil(4))
                dp.UpdateWhen = UIRect.AnchorUpdate.OnEnable;
            else
                dp.UpdateWhen = UIRect.AnchorUpdate.OnUpdate;
            // The parent is taken as a UIRect, so either a UIPanel or a UIWidget on the parent
            // object qualifies.
            dp.Parent = parentObj.GetComponent<UIRect>();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 兼容多分辨率，根据父object设置为满屏
    /// </summary>
    /// <returns></returns>
    public static int SetFullScreenAnchor(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        try
        {
            // Finds the nearest UIRoot up the hierarchy from the form and anchors the form's
            // UIWidget to it with all four offsets zero. The widget's edges then follow the root's
            // edges at any resolution.
            var parentEx = NGUITools.FindInParents<UIRoot>(formObj);
            UIWidget uw = formObj.GetComponent<UIWidget>();
            uw.SetAnchor(parentEx.gameObject, 0, 0, 0, 0);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }
    #endregion

    #region Rendter last target to texture
    public static int AddRTDTexture(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void AddRTDTexture(string gameObjectName, string textureName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        // Argument 3 is the texture path. The child is passed as the callback parameter, so
        // RTDTextureCallBack knows which UITexture to fill when the load completes.
        string path = lua.ToString(3);
        Global.Instance.AssetBundleMgr.LoadBundleAndCallbackWhenComplete<Texture>(path, RTDTextureCallBack, go);
        return 0;
    }

    public static void RTDTextureCallBack(Texture obj, System.Object parm)
    {
        GameObject go = parm as GameObject;
        // The parameter is typed as GameObject here, so Unity's null comparison also catches an
        // object destroyed before the load finished, and the texture is then dropped.
        if (go == null) return;
        UITexture ut = go.GetComponent<UITexture>();
        if (ut == null)
        {
            Debug.LogError("UIOperater.RTDTextureCallBack: callback obj GetComponent UITexture failed.");
            return;
        }
        // The UITexture is re-enabled because ClearTexture hides a texture by disabling the
        // component rather than removing it.
        if (!ut.enabled) ut.enabled = true;
        ut.mainTexture = obj;
    }

    public static int ClearTexture(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void ClearTexture(string gameObjectName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);
            UITexture ut = go.GetComponent<UITexture>();
            // Disabling the component hides the texture but keeps mainTexture assigned; the next
            // AddRTDTexture callback enables it again.
            ut.enabled = false;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    #endregion

    public static int SetSprite(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetSprite(string gameObjectName, string spriteName) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string spriteName = lua.ToString(3);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);
            UISprite us = go.GetComponent<UISprite>();
            // spriteName picks a sprite by name from the UISprite's atlas. A child without
            // UISprite throws inside the try and is reported.
            us.spriteName = spriteName;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetSpriteColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetSpriteColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        // Channels are 0-255 numbers scaled into Unity's 0-1 range. Example: 255, 128, 0, 255
        // become 1.0, about 0.502, 0.0 and 1.0. A missing argument reads as 0, so leaving out
        // alpha gives a fully transparent colour.
        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;

        try
        {
            UISprite widget = go.GetComponent<UISprite>();
            if (widget == null) throw new Exception("UIOperater.SetSpriteColor: no UISprite component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            widget.color = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetLabelColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetLabelColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
		if (go == null)
		{
			LuaRunner.Assert(lua, false, "void SetLabelColor(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
		}
        // The same 0-255 to 0-1 scaling as SetSpriteColor is used, applied to the label's colour.
        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;

        try
        {
            UILabel label = go.GetComponent<UILabel>();
            if (label == null) throw new Exception("UIOperater.SetLabelColor: no UILabel component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            label.color = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int getShipGameObject(ILuaState lua)
    {
        // Unlike the form functions, argument 1 is the hull name itself, not a form table, and
        // argument 2 is a table of part names.
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void getShipGameObject(string hull, table parts) Request 2 param.");
        //负载
        string hull = lua.ToString(1);
        Dictionary<object,object> parts = GetFromLua.GetAsMap(lua, 2);
        try
        {
            // A new root object named "Ship" gets a ShipObject component, and a false result from
            // initBody aborts the call with an exception.
            GameObject shipObject = new GameObject();
            shipObject.name = "Ship";

            ShipObject obj = shipObject.AddComponent<ShipObject>();
            if (!obj.initBody(hull))
            {
                throw new Exception("Error when initBody: maybe resource not exist!");
            }

            foreach (KeyValuePair<object, object> part in parts)
            {
                // Only the table's values are used; keys are ignored. A value that is not a string
                // arrives as null, and parts are added in the dictionary's enumeration order.
                obj.addPart(part.Value as string);
            }

            // The ship goes back to Lua as light userdata, the kind of value SetIconGameObject
            // reads from its argument 3.
            lua.PushLightUserData(shipObject);
        }
        catch(Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

    public static int getGameObject(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void getGameObject(string prefab) Request 1 param.");
        string prefab = lua.ToString(1);
        try
        {
            // Resources.Load searches the project's Resources folders. If nothing matches,
            // Instantiate receives null and throws, which the catch reports.
            GameObject ship = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab));
            lua.PushLightUserData(ship);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }

    public static int SetIconGameObject(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void SetIconGameObject(table tForm, string childName, GameObject go, string gameObjectIndex,string type = ship) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string childName = lua.ToString(2);
        // Argument 3 is a GameObject passed as userdata, such as one returned by getShipGameObject
        // or getGameObject.
        GameObject go = lua.ToUserData(3) as GameObject;
        string gameObjectIndex = lua.ToString(4);

        string type = lua.ToString(5);
        // A missing fifth argument reads as null, and the type then defaults to "ship".
        if (type == null) type = "ship";

        GameObject formChild = getChildObject(formObj, childName);
        RenderUITarget target = formChild.GetComponent<RenderUITarget>();
        // A child without RenderUITarget throws, and no try block catches it here.
        if (!target)
            throw new Exception("RenderUITarget is not exists!");
        target.addGameObject(ref go, gameObjectIndex, type);
        return 0;
    }

    public static int ReleaseIconGameObject(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void SetIconGameObject(table tForm, string childName, string gameObjectIndex) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string childName = lua.ToString(2);
        string gameObjectIndex = lua.ToString(3);
        GameObject formChild = getChildObject(formObj, childName);

        RenderUITarget target = formChild.GetComponent<RenderUITarget>();
        if (!target)
            throw new Exception("RenderUITarget is not exists!");
        // The texture is released by the same index string that was given to SetIconGameObject.
        target.releaseTexture(gameObjectIndex);
        return 0;
    }
    
    public static int ExchangeGameObject(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void ExchangeGameObject(string originalObjName, string targetObjName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string originalObjName = lua.ToString(2);
        string targetObjName = lua.ToString(3);

        GameObject originalObj = getChildObject(formObj, originalObjName);
        GameObject targetObj = getChildObject(formObj, targetObjName);

        // The parents are swapped through a temporary. Assigning transform.parent keeps world
        // positions, so both objects are then reset to the local origin of their new parents.
        // Example: A under P1 and B under P2 end as A under P2 and B under P1, both at (0, 0, 0).
        Transform tf = originalObj.transform.parent;
        originalObj.transform.parent = targetObj.transform.parent;
        targetObj.transform.parent = tf;

        originalObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        targetObj.transform.localPosition = new Vector3(0f, 0f, 0f);

        return 0;
    }

    public static int SetTexture(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetTexture(string gameObjectName, string textureName, float left, float top, float width, float height) Request 6 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string textureName = lua.ToString(3);
        float left = (float)lua.ToNumber(4);
        float top = (float)lua.ToNumber(5);
        float width = (float)lua.ToNumber(6);
        float height = (float)lua.ToNumber(7);

        GameObject go = getChildObject(formObj, gameObjectName);

        // The texture is loaded from a Resources folder. The four numbers form the UV rectangle as
        // x, y, width and height in 0-1 texture space, so 0, 0, 0.5, 1 shows the left half;
        // argument 5 fills Rect.y.
        Texture texture = (Texture)Resources.Load(textureName);
        if (texture == null)
            throw new Exception("SetTexture load texture faild:" + textureName);
        UITexture utexture = go.GetComponent<UITexture>();
        utexture.mainTexture = texture;
        utexture.uvRect = new Rect(left, top, width, height);
        return 0;
    }

    public static int SetShipDragEnable(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetTexture(string gameObjectName, string compName, bool enable) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        bool enable = lua.ToBoolean(3);

        GameObject go = getChildObject(formObj, gameObjectName);

        try
        {
            ShipDragDropItem item = go.GetComponent<ShipDragDropItem>();
            // Only the ShipDragDropItem component is switched on or off. A child without one
            // throws inside the try and is reported.
            item.enabled = enable;
        }
        catch(Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    /// <summary>
    /// 设置Gameobject比例
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int SetScale(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void SetScale(string gameObjectName, double x, double y, double z) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        float x = (float)lua.ToNumber(3);
        float y = (float)lua.ToNumber(4);
        float z = (float)lua.ToNumber(5);

        GameObject go = getChildObject(formObj, gameObjectName);

        // The scale is set as localScale, relative to the parent. Arguments 3 to 5 are x, y and z,
        // and a missing z reads as 0.
        go.transform.localScale = new Vector3(x,y,z);

        return 0;
    }

    /// <summary>
    /// 播放界面列表渐入动画
    /// </summary>
    /// <param name="lua"></param>
    /// <returns></returns>
    public static int PlayScrollAnimation(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SetButtonEnable(int direction, double duration) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        double dir = lua.ToNumber(2);
        float duration = (float)lua.ToNumber(3);

        // Any value of 1 or more plays left to right; anything below, such as 0 or -1, plays right
        // to left. The component is looked up on the form object itself, not on a child.
        FackScrollAnime.Direction direction = dir >= 1 ? FackScrollAnime.Direction.Left2Right : FackScrollAnime.Direction.Right2Left;

        try
        {
            FackScrollAnime fs = formObj.GetComponent<FackScrollAnime>();
            if (fs == null) throw new Exception("UIOperater.PlayScrollAnimation: no FackScrollAnime component");
            fs.Play(direction, duration);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetTextureColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetTextureColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        // The same 0-255 scaling as the other colour setters is used, here applied to a UITexture.
        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;

        try
        {
            UITexture widget = go.GetComponent<UITexture>();
            if (widget == null) throw new Exception("UIOperater.SetTextureColor: no UITexture component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            widget.color = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
	}
    
    public static int PlayAnimation(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void PlayAnimation(string gameObjectName,string animation) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string animation = lua.ToString(3);
        // Argument 4 is optional and defaults to playing. Passing false stops every clip on the
        // Animation, not just the named one.
        bool play = true;
        if (lua.GetTop() >= 4)
        {
            play = lua.ToBoolean(4);
        }

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);

            Animation anim = go.GetComponent<Animation>();
            if (play)
            {
                anim.Play(animation);
            }
            else
            {
                anim.Stop();
            }

        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int FinishAnimation(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void FinishAnimation(string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);

            Animation anim = go.GetComponent<Animation>();
            // Every state is moved to its end, and Sample writes that pose before Stop runs. The
            // order matters because Stop also rewinds the states to their start.
            foreach (AnimationState a in anim)
            {
                a.normalizedTime = 1f;
            }
            anim.Sample();
            anim.Stop();

        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int AnimationIsPlaying(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void AnimationIsPlaying(string gameObjectName,string animation) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string animation = lua.ToString(3);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);
            Animation anim = go.GetComponent<Animation>();
            // The single result is whether the named clip is currently playing.
            bool playing = anim.IsPlaying(animation);
            PushToLua.Push(lua, playing);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 1;
    }



    public static int IsAnimeStop(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void PlayAnimation(string gameObjectName,string animation,string eventName) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string animation = lua.ToString(3);
        string eventName = lua.ToString(4);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);

            Animation anim = go.GetComponent<Animation>();

            Dictionary<object, object> mapTable = new Dictionary<object, object>();
            // The result comes through an event, not a return value. If the clip is playing, it is
            // stopped and eventName fires with {state = "no_complete"}; otherwise it fires with
            // {state = "complete"}. Exactly one event fires per successful call.
            if (anim.IsPlaying(animation))
            {
                anim.Stop();
                mapTable.Add("state", "no_complete");
                EventManager.Fire(eventName, new object[] { mapTable });
            }
            else
            {
                mapTable.Add("state", "complete");
                EventManager.Fire(eventName, new object[] { mapTable });
            }



        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int AddChatMsg(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void AddChatMsg(string objName, string text) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string text = lua.ToString(3);

        // No try block guards these lookups, so a missing child or UITextList raises straight out
        // to the Lua call.
        GameObject go = getChildObject(formObj, gameObjectName);
        UITextList utl = go.GetComponent<UITextList>();
        utl.Add(text, false);

        return 0;
    }

    public static int ClearChatMsg(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void ClearChatMsg(string objName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        UITextList utl = go.GetComponent<UITextList>();
        utl.Clear();

        return 0;
    }

    public static int SetPosition(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "void PlayAnimation(string gameObjectName,double x,double y) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        double x = lua.ToNumber(3);
        double y = lua.ToNumber(4);

        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);

            // x and y are screen pixels. UICamera.mainCamera converts them to world space with z =
            // 0, and the object is moved in world coordinates; GetGameObjectPosition performs the
            // reverse conversion.
            go.transform.position = UICamera.mainCamera.ScreenToWorldPoint(new Vector3((float)x,(float)y));
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetAnChors(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 7, "void SetAnChors(string objname,string targetObjName,int l,int b,\r\n                int r,int t) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string targetObjName = lua.ToString(3);
        int left = lua.ToInteger(4);
        int bottom = lua.ToInteger(5);
        int right = lua.ToInteger(6);
        int top = lua.ToInteger(7);

        GameObject go = getChildObject(formObj, gameObjectName);

        try
        {
            UIWidget widget = go.GetComponent<UIWidget>();
            // The anchor target is found with GameObject.Find across the whole scene, not inside
            // the form, and Find returns only active objects. Offsets are integers in left,
            // bottom, right, top order.
            GameObject target = GameObject.Find(targetObjName);
            widget.SetAnchor(target, left, bottom, right, top);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    static System.Collections.IEnumerator DelayDestroy(GameObject obj, float delay)
    {
        // Waits in scaled time, then destroys the object only if it still exists.
        yield return new WaitForSeconds(delay);
        if (obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    #region Animation to move widged
    /// <summary>
    /// 设置widget的位置
    /// </summary>
    /// <returns></returns>
    public static int PlayTweenPosition(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 8, "PlayTweenPosition(string gameObjectName,float time,float from_x,float float_y\r\n                float to_x,float to_y,float delayShow) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        float duration = (float)lua.ToNumber(3);
        float x1 = (float)lua.ToNumber(4);
        float y1 = (float)lua.ToNumber(5);
        float x2 = (float)lua.ToNumber(6);
        float y2 = (float)lua.ToNumber(7);
        float delayShow = (float)lua.ToNumber(8);
        try
        {
            GameObject go = getChildObject(formObj, gameObjectName);

            // The object is placed at the start local position, activated, and tweened to the end
            // over duration seconds. It is destroyed delayShow + duration seconds after the call;
            // for example, duration 0.3 with delayShow 2 destroys it 2.3 seconds later, so each
            // object can be used only once.
            Vector3 start = new Vector3(x1, y1, 0f);
            go.transform.localPosition = start;
            Vector3 end = new Vector3(x2, y2, 0f);

            go.SetActive(true);
            TweenPosition.Begin(go, duration, end);
            FormManager.Ins().StartCoroutine(DelayDestroy(go, delayShow + duration));
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int GetLocalPosition(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "GetGameObjectSize(string gameObjectName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        // The result is a table with x, y and z of the local position, or nil when the lookup
        // yields no object.
        if (go)
        {
            Vector3 localPos = go.transform.localPosition;

            Dictionary<string, float> map = new Dictionary<string, float>();
            map.Add("x", localPos.x);
            map.Add("y", localPos.y);
            map.Add("z", localPos.z);

            PushToLua.Push(lua, map);
        }
        else
        {
            lua.PushNil();
        }
        return 1;
    }

    public static int GetGameObjectSize(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "GetGameObjectSize(string gameObjectName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go)
        {
            // The result is a table with w and h taken from the widget's localSize, or nil when no
            // object is found.
            UIWidget widget = go.GetComponent<UIWidget>();
            Vector2 size = widget.localSize;
            Dictionary<string, double> map = new Dictionary<string, double>();

            map.Add("w", size.x);
            map.Add("h", size.y);

            PushToLua.Push(lua, map);
        }
        else
        {
            lua.PushNil();
        }
        return 1;
    }
    #endregion

    #region Set flicker animation
    public static int SetFlicker(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "void SetFlicker(string gameObjectName, float duration, float alpha, bool enable) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        float duration = (float)lua.ToNumber(3);
        float alpha = (float)lua.ToNumber(4);
        bool enable = true;
        if (lua.GetTop() >= 5)
        {
            enable = lua.ToBoolean(5);
        }

        GameObject go = getChildObject(formObj, gameObjectName);
	
		if (go == null)
		{
			LuaRunner.Assert(lua, false, "SetFlicker failed, object is null, name:" + formObj + "." + gameObjectName);
		}

        //有些时候恢复正常度可能不及时,先添加在执行
        TweenAlpha tweenAlpha = go.GetComponent <TweenAlpha>();
        // An existing TweenAlpha is reused, so repeated calls reconfigure one tweener instead of
        // stacking new ones; otherwise UITweener.Begin creates one.
        if (tweenAlpha == null)
        {
            tweenAlpha = UITweener.Begin<TweenAlpha>(go, duration);
        }
        tweenAlpha.duration = duration;
        tweenAlpha.style = UITweener.Style.Loop;
        tweenAlpha.from = 1.0f;
        tweenAlpha.to = alpha;
        // The curve rises 0 to 1 and back to 0 within each cycle, so with Loop the alpha runs
        // from, to, from. Example: alpha 0.3 gives 1.0 at the start, 0.3 halfway and 1.0 at the
        // end of every cycle of duration seconds.
        tweenAlpha.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(0.5f, 1f, 0f, 1f), new Keyframe(1f, 0f, 0f, 1f));
        // When disabling, the tweener's value is set back to 1 before it stops, so the widget is
        // left fully opaque.
        if (!enable) tweenAlpha.value = 1.0f;
        tweenAlpha.enabled = enable;

        return 0;
    }
    #endregion


    public static int SetButtonColorNormalColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetButtonColorNormalColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;
        // Argument 7 is optional and 1-based; it picks which UIButtonColor on the object to change
        // when there are several. Example: with two components, 2 targets objs[1], and an index
        // beyond the count throws inside the try and is reported.
        int tgIndex = 1;
        if(lua.GetTop() >= 7)
        {
            tgIndex = (int)lua.ToNumber(7);
        }
        try
        {
			UIButtonColor[] objs = go.GetComponents<UIButtonColor>();
			if (objs == null) throw new Exception("UIOperater.SetButtonColorNormalColor: no UIButtonColor component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            objs[tgIndex - 1].defaultColor = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetButtonColorHoverColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetButtonColorHoverColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;

        // Argument 7 selects the UIButtonColor the same 1-based way as in
        // SetButtonColorNormalColor, here setting the hover colour.
        int tgIndex = 1;
        if (lua.GetTop() >= 7)
        {
            tgIndex = (int)lua.ToNumber(7);
        }
        try
        {
			UIButtonColor[] objs = go.GetComponents<UIButtonColor>();
			if (objs == null) throw new Exception("UIOperater.SetButtonColorHoverColor: no UIButtonColor component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            objs[tgIndex - 1].hover = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetButtonColorPressedColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "void SetButtonColorPressedColor(string gameObjectName, int r, int g, int b, int a) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        double r = lua.ToNumber(3) / 255.0;
        double g = lua.ToNumber(4) / 255.0;
        double b = lua.ToNumber(5) / 255.0;
        double a = lua.ToNumber(6) / 255.0;

        // The same optional 1-based component index applies, here setting the pressed colour.
        int tgIndex = 1;
        if (lua.GetTop() >= 7)
        {
            tgIndex = (int)lua.ToNumber(7);
        }
        try
        {
			UIButtonColor[] objs = go.GetComponents<UIButtonColor>();
			if (objs == null) throw new Exception("UIOperater.SetButtonColorNormalColor: no UIButtonColor component");
            Color c = new Color((float)r, (float)g, (float)b, (float)a);
            objs[tgIndex-1].pressed = c;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }


    public static int GetGameObjectPosition(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void GetGameObjectPosition(string gameObjectName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        //负载
        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            throw new Exception("UIOperater.GetGameObjectPosition: no gameObject :" + gameObjectName);
        }
        // The UI camera converts the world position to screen space. x and y are pixel
        // coordinates, and z is the distance from the camera in world units.
        Vector3 temp = UICamera.mainCamera.WorldToScreenPoint(go.transform.position);
        Dictionary<string, double> map = new Dictionary<string, double>();
        
        map.Add("x", temp.x);
        map.Add("y", temp.y);
        map.Add("z", temp.z);
        PushToLua.Push(lua, map);
        return 1;
    }

    /// <summary>
    /// 下载并解压回放数据，完成后触发事件
    /// </summary>
    public static IEnumerator DownloadReplay(string url, string type)
    {
        // The coroutine yields on the WWW object until the request has finished.
        var www = new WWW(url);
        yield return www;
        var map = new Dictionary<object, object>();
        // On error, listeners get "err" and "type"; on success they get "data" and "type". Lua
        // tells the two cases apart by which key is present.
        if (!string.IsNullOrEmpty(www.error))
        {
            map["err"] = www.error;
            map["type"] = type;
        }
        else
        {
            MemoryStream msInput = new MemoryStream(www.bytes);
            byte[] ungzip_buffer = new byte[0];
            using (GZipStream gz = new GZipStream(msInput, CompressionMode.Decompress))
            {
                // Decompression reads 1024-byte chunks and grows the output array by the bytes
                // actually read. The loop ends after a read returns 0, which appends nothing; for
                // example, 2500 decompressed bytes might arrive as reads of 1024, 1024, 452 and 0.
                byte[] buffer = new byte[1024];
                int nRead = -1;
                msInput.Seek(0, SeekOrigin.Begin);
                while (nRead != 0)
                {
                    nRead = gz.Read(buffer, 0, buffer.Length);

                    int oldLen = ungzip_buffer.Length;
                    System.Array.Resize(ref ungzip_buffer, oldLen + nRead);
                    System.Array.Copy(buffer, 0, ungzip_buffer, oldLen, nRead);
                }
            }
            // The decompressed bytes are decoded as UTF-8 text.
            map["data"] = System.Text.Encoding.UTF8.GetString(ungzip_buffer);
            map["type"] = type;
        }
        // The same event fires for success and failure. The caller's type string comes back
        // unchanged, so listeners can match each response to its request.
        EventManager.Fire("Event.Replay.DownloadFinished", new object[] { map });
    }

    public static int SyncWWW(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void SyncWWW(string url, string type) Request 2 param.");
        string url = lua.ToString(1);
        string type = lua.ToString(2);
        // The argument is a replay name, not a full URL: "abc" becomes Global.Instance.ReplayURI +
        // "abc.rpl.gz". The download runs as a coroutine, so the call returns at once and the
        // result arrives only through the DownloadFinished event.
        url = Global.Instance.ReplayURI + url + ".rpl.gz";
        FormManager.Ins().StartCoroutine(DownloadReplay(url, type));
        return 0;
    }

    public static int ScrollViewMoveToLast(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 1, "void ScrollViewMoveToLast(string gameObjectName) Request 1 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        GameObject go = getChildObject(formObj, gameObjectName);

        // The move is deferred to the end of the frame, so a grid filled during this frame has all
        // its children counted.
        FormManager.Ins().StartCoroutine(WaitEndOfFrameScrollViewMoveToLast(go));
        return 0;
    }

    public static int PlayFormCloseAnimation(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void PlayFormCloseAnimation(string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        GameObject go = getChildObject(formObj, gameObjectName);

        // The object's Animation is played in reverse with no clip name, nothing is enabled before
        // playing, and the object is deactivated once the reverse finishes.
        ActiveAnimation.Play(go.GetComponent<Animation>(), null,
            AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.DoNothing, AnimationOrTween.DisableCondition.DisableAfterReverse);

        return 0;
    }

    public static int SetExpProgressBar(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 9, "bool SetExpProgressBar(string objName, double id,, double stratVal,\r\n                double endVal, double state, double index, bool fireEvent, string eventName) Request 9 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        string gameObjectName = lua.ToString(2);
        double id = lua.ToNumber(3);
        double startVal = lua.ToNumber(4);
        double endVal = lua.ToNumber(5);
        double state = lua.ToNumber(6);
        double index = lua.ToNumber(7);
        bool fireEvent = lua.ToBoolean(8);
        string eventName = lua.ToString(9);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetExpProgressBar(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            ExpAnimed expAnime = go.GetComponent<ExpAnimed>();
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int PlayExpAnimation(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 5, "bool PlayExpAnimation(string objName, bool bLevelUpAudio, bool bAddExpAudio) Request 9 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        string gameObjectName = lua.ToString(2);
        bool bLevelUpAudio = lua.ToBoolean(4);
        bool bAddExpAudio = lua.ToBoolean(5);
        GameObject slider = null;
        if(lua.GetTop() >= 6)
        {
            // Argument 6 is optional. When present, it names a slider child resolved here;
            // otherwise null is handed to Init.
            string sliderName = lua.ToString(6);
            slider = getChildObject(formObj, sliderName);
        }
        
        // Argument 3 must be a table. It is converted and passed to ExpAnimed.Init as cbFunction,
        // together with the audio flags from arguments 4 and 5.
        LuaRunner.Assert(lua, lua.Type(3) == LuaType.LUA_TTABLE, "table expected.");
        Dictionary<object, object> cbFunction = LuaRunner.GetTable(lua, 3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void PlayExpAnimation(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            ExpAnimed expAnime = go.GetComponent<ExpAnimed>();
            expAnime.Init(cbFunction, bLevelUpAudio, bAddExpAudio, slider);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    #region NEW UI
    public static int AddLanguage(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "bool AddLanguage(string objName, string language) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        string gameObjectName = lua.ToString(2);
        string language = lua.ToString(3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void AddLanguage(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            UIPopupList popupList = go.GetComponent<UIPopupList>();
            // The string is added as a new entry of the child's UIPopupList.
            popupList.AddItem(language);
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetLanguage(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "bool SetLanguage(string objName, string language) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        string gameObjectName = lua.ToString(2);
        string language = lua.ToString(3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if (go == null)
        {
            LuaRunner.Assert(lua, false, "void SetLanguage(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            PushToLua.Push(lua, false);
            return 0;
        }

        try
        {
            UIPopupList popupList = go.GetComponent<UIPopupList>();
            // Assigning value selects the popup entry by its text.
            popupList.value = language;
        }
        catch (Exception ex)
        {
            LuaRunner.Assert(lua, false, ex.ToString());
        }
        return 0;
    }

    public static int SetInputText(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "ClearInput(string gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string str = lua.ToString(3);

        GameObject go = getChildObject(formObj, gameObjectName);
        if(go == null)
        {
            LuaRunner.Assert(lua, false, "void ClearInput(" + formObj.name + ", " + gameObjectName + ") Error! not found.");
            return 0;
        }

        UIInput input = go.GetComponent<UIInput>();
        if (input == null)
        {
            LuaRunner.Assert(lua, false, "Error! not found Component UIInput in " + gameObjectName);
            return 0;
        }
        // Assigning value replaces the input's whole text.
        input.value = str;
        return 0;
    }

    public static int IsNull(ILuaState lua)
    {
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        // Unity's overloaded == makes a destroyed GameObject compare equal to null, so a form
        // whose object has been destroyed reports true, as does a table without a "GameObject"
        // field.
        if (formObj == null)
        {
            lua.PushBoolean(true);
        }
        else
        {
            lua.PushBoolean(false);
        }
        return 1;
    }
#endregion

    #region star chart
    public static int DrawStar(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 7, "DrawStar(string gameObjectName, number id, number x, number y, string spriteName, string starName) Request 6 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        // The id is read as a string; Lua converts a number to its string form, so 7 arrives as
        // "7".
        string id = lua.ToString(3);
        float x = (float)lua.ToNumber(4);
        float y = (float)lua.ToNumber(5);
        string spriteName = lua.ToString(6);
        string starName = lua.ToString(7);

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        startChart.DrawStar(id, x, y, spriteName, starName);
        return 0;
    }

    public static int DrawStarColor(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 7, "DrawStarColor(string gameObjectName, number id, number r, number g, number b, number a) Request 6 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        //负载
        string gameObjectName = lua.ToString(2);
        string id = lua.ToString(3);
        // These channels are passed to StartChart unscaled, not divided by 255 as in
        // SetSpriteColor.
        float r = (float)lua.ToNumber(4);
        float g = (float)lua.ToNumber(5);
        float b = (float)lua.ToNumber(6);
        float a = (float)lua.ToNumber(7);

        GameObject go = getChildObject(formObj, gameObjectName);
        StartChart startChart = go.GetComponent<StartChart>();
        startChart.DrawStarColor(id, r, g, b, a);

        return 0;
    }

    public static int SetStarFlashing(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 3, "SetStarFlashing(string gameObjectName, bool enable, string id) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        bool enable = lua.ToBoolean(3);
        // Argument 4 is optional; without it, id stays null when handed to SetFlashing.
        string id = null;
        if (lua.GetTop() >= 4)
        {
            id = lua.ToString(4);
        }

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        startChart.SetFlashing(enable, id);
        return 0;
    }

    public static int SetStarFlag(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "SetStarFlag(string gameObjectName, string id, bool enable, bool changeColor ) Request 4 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        //负载
        string gameObjectName = lua.ToString(2);
        string id = lua.ToString(3);
        bool enable = lua.ToBoolean(4);
        // changeColor defaults to false unless argument 5 is given.
        bool changeColor = false;
        if (lua.GetTop() >= 5)
        {
            changeColor = lua.ToBoolean(5);
        }

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        startChart.SetStarFlag(id, enable, changeColor);
        return 0;
    }

    public static int DrawLine(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 6, "DrawLine(string gameObjectName, number x1, number y1, number x2, number y2) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        //负载
        float x1 = (float)lua.ToNumber(3);
        float y1 = (float)lua.ToNumber(4);
        float x2 = (float)lua.ToNumber(5);
        float y2 = (float)lua.ToNumber(6);

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        startChart.DrawLine(x1, y1, x2, y2);

        return 0;
    }

    public static int DrawAreaLine(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 6, "DrawAreaLine(string gameObjectName, number x1, number y1, number x2, number y2) Request 5 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        // Arguments 3 to 5 and then 6 to 10 go to DrawAreaLine in the order they are read, and any
        // missing number reads as 0.
        float w = (float)lua.ToNumber(3);
        float h = (float)lua.ToNumber(4);
        float r = (float)lua.ToNumber(5);

        //负载
        float x1 = (float)lua.ToNumber(6);
        float y1 = (float)lua.ToNumber(7);
        float x2 = (float)lua.ToNumber(8);
        float y2 = (float)lua.ToNumber(9);
        float extra = (float)lua.ToNumber(10);

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        startChart.DrawAreaLine(w, h, r, x1, y1, x2, y2, extra);

        return 0;
    }

    public static int SetStarChartSize(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 4, "SetStarChartSize(string gameObjectName, number w, number h) Request 3 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);
        //负载
        float w = (float)lua.ToNumber(3);
        float h = (float)lua.ToNumber(4);
        float dpi = (float)lua.ToNumber(5);

        GameObject go = getChildObject(formObj, gameObjectName);

        StartChart startChart = go.GetComponent<StartChart>();
        // The numbers are truncated to int, so 320.9 becomes 320, and a missing dpi reads as 0.
        startChart.SetStarChartSize((int)w, (int)h, (int)dpi);

        return 0;
    }

    #endregion
    
    public static int AddExcludePanelToDimmer(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "SetStarChartSizeAddExcludePanelToDimmerstring gameObjectName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);
        string gameObjectName = lua.ToString(2);
        GameObject go = getChildObject(formObj, gameObjectName);

        UIPanel panel = go.GetComponent<UIPanel>();
        UIDimmer.instance.addExcludePanel(panel);
        return 0;
    }

    public static int AddURLTexture(ILuaState lua)
    {
        LuaRunner.Assert(lua, lua.GetTop() >= 2, "void AddURLTexture(string gameObjectName, string textureName) Request 2 param.");
        lua.GetField(1, "GameObject");
        GameObject formObj = lua.ToUserData(-1) as GameObject;
        lua.Pop(1);

        string gameObjectName = lua.ToString(2);

        GameObject go = getChildObject(formObj, gameObjectName);

        string url = lua.ToString(3);
        DownloadTexture dloader = go.GetComponent<DownloadTexture>();
        // Only the url field of the child's DownloadTexture is assigned here.
        dloader.url = url;

        return 0;
    }

    public static void SetupOperater(ILuaState lua, FormManager fm, GameObject formObj, int method_table)
    {
        // name
        lua.PushString("Name");
        // method_table must be an absolute, positive stack index, because each pair of pushes
        // moves the top and a negative index would point at the wrong slot. SetTable pops the key
        // and value, leaving the stack as it was after every entry.
        lua.PushString(formObj.name);
        lua.SetTable(method_table);

        // The "GameObject" key is what most bound functions read from argument 1 to find the form,
        // so this entry must keep that name.
        lua.PushString("GameObject");
        lua.PushLightUserData(formObj);
        lua.SetTable(method_table);

        lua.PushString("Manager");
        lua.PushLightUserData(fm);
        lua.SetTable(method_table);

        // These strings are the names Lua calls. With colon syntax, e.g. form:SetText("Title",
        // "Hi"), Lua passes the table itself as argument 1, which is where each function expects
        // the form.
        lua.PushString("SetText");
        lua.PushCSharpFunction(SetText);
        lua.SetTable(method_table);

        lua.PushString("SetLabelSmart");
        lua.PushCSharpFunction(SetLabelSmart);
        lua.SetTable(method_table);

        lua.PushString("Show");
        lua.PushCSharpFunction(Show);
        lua.SetTable(method_table);

        lua.PushString("ShowAlways");
        lua.PushCSharpFunction(ShowAlways);
        lua.SetTable(method_table);

        lua.PushString("Close");
        lua.PushCSharpFunction(Close);
        lua.SetTable(method_table);

        lua.PushString("CloseAlways");
        lua.PushCSharpFunction(CloseAlways);
        lua.SetTable(method_table);

        lua.PushString("SetProgressBar");
        lua.PushCSharpFunction(SetProgressBar);
        lua.SetTable(method_table);

        lua.PushString("SetActive");
        lua.PushCSharpFunction(SetActive);
        lua.SetTable(method_table);

        lua.PushString("IsActive");
        lua.PushCSharpFunction(IsActive);
        lua.SetTable(method_table);

        lua.PushString("SetName");
        lua.PushCSharpFunction(SetName);
        lua.SetTable(method_table);

        lua.PushString("AddButtonClickEvent");
        lua.PushCSharpFunction(AddButtonClickEvent);
        lua.SetTable(method_table);

        lua.PushString("RemoveButtonClickEvent");
        lua.PushCSharpFunction(RemoveButtonClickEvent);
        lua.SetTable(method_table);

        lua.PushString("AddButtonToTable");
        lua.PushCSharpFunction(AddButtonToTable);
        lua.SetTable(method_table);

        lua.PushString("RemoveButtonFromTable");
        lua.PushCSharpFunction(RemoveButtonFromTable);
        lua.SetTable(method_table);

        lua.PushString("RemoveAllButtonFromTable");
        lua.PushCSharpFunction(RemoveAllButtonFromTable);
        lua.SetTable(method_table);

        lua.PushString("RepositionTable");
        lua.PushCSharpFunction(RepositionTable);
        lua.SetTable(method_table);

        lua.PushString("ResetScrollView");
        lua.PushCSharpFunction(ResetScrollView);
        lua.SetTable(method_table);

        lua.PushString("AddDrag");
        lua.PushCSharpFunction(AddDrag);
        lua.SetTable(method_table);

        lua.PushString("SetButtonEnable");
        lua.PushCSharpFunction(SetButtonEnable);
        lua.SetTable(method_table);

        lua.PushString("SetToggle");
        lua.PushCSharpFunction(SetToggle);
        lua.SetTable(method_table);

        lua.PushString("RefreshClickMenu");
        lua.PushCSharpFunction(RefreshClickMenu);
        lua.SetTable(method_table);

        lua.PushString("BringForward");
        lua.PushCSharpFunction(BringForward);
        lua.SetTable(method_table);

        lua.PushString("BringForward2");
        lua.PushCSharpFunction(BringForward2);
        lua.SetTable(method_table);

        lua.PushString("SetFullScreenAnchor");
        lua.PushCSharpFunction(SetFullScreenAnchor);
        lua.SetTable(method_table);

        lua.PushString("SetVisible");
        lua.PushCSharpFunction(SetVisible);
        lua.SetTable(method_table);

        lua.PushString("AddRTDTexture");
        lua.PushCSharpFunction(AddRTDTexture);
        lua.SetTable(method_table);

        lua.PushString("SetSprite");
        lua.PushCSharpFunction(SetSprite);
        lua.SetTable(method_table);

        lua.PushString("SetSpriteColor");
        lua.PushCSharpFunction(SetSpriteColor);
        lua.SetTable(method_table);

        lua.PushString("SetLabelColor");
        lua.PushCSharpFunction(SetLabelColor);
        lua.SetTable(method_table);

        lua.PushString("getShipGameObject");
        lua.PushCSharpFunction(getShipGameObject);
        lua.SetTable(method_table);

        lua.PushString("getGameObject");
        lua.PushCSharpFunction(getGameObject);
        lua.SetTable(method_table);

        lua.PushString("SetIconGameObject");
        lua.PushCSharpFunction(SetIconGameObject);
        lua.SetTable(method_table);

        lua.PushString("ReleaseIconGameObject");
        lua.PushCSharpFunction(ReleaseIconGameObject);
        lua.SetTable(method_table);

        lua.PushString("ExchangeGameObject");
        lua.PushCSharpFunction(ExchangeGameObject);
        lua.SetTable(method_table);

        lua.PushString("SetTexture");
        lua.PushCSharpFunction(SetTexture);
        lua.SetTable(method_table);

        lua.PushString("SetShipDragEnable");
        lua.PushCSharpFunction(SetShipDragEnable);
        lua.SetTable(method_table);

        lua.PushString("SetScale");
        lua.PushCSharpFunction(SetScale);
        lua.SetTable(method_table);

        lua.PushString("AddCommonEvent");
        lua.PushCSharpFunction(AddCommonEvent);
        lua.SetTable(method_table);

        lua.PushString("BringForwardOnObject");
        lua.PushCSharpFunction(BringForwardOnObject);
        lua.SetTable(method_table);

        lua.PushString("AddDepthOffset");
        lua.PushCSharpFunction(AddDepthOffset);
        lua.SetTable(method_table);

        lua.PushString("PlayScrollAnimation");
        lua.PushCSharpFunction(PlayScrollAnimation);
        lua.SetTable(method_table);

        lua.PushString("SetTextureColor");
        lua.PushCSharpFunction(SetTextureColor);
        lua.SetTable(method_table);

        lua.PushString("PlayAnimation");
        lua.PushCSharpFunction(PlayAnimation);
        lua.SetTable(method_table);

        lua.PushString("FinishAnimation");
        lua.PushCSharpFunction(FinishAnimation);
        lua.SetTable(method_table);

        lua.PushString("IsAnimeStop");
        lua.PushCSharpFunction(IsAnimeStop);
        lua.SetTable(method_table);

        lua.PushString("AddChatMsg");
        lua.PushCSharpFunction(AddChatMsg);
        lua.SetTable(method_table);

        lua.PushString("ClearChatMsg");
        lua.PushCSharpFunction(ClearChatMsg);
        lua.SetTable(method_table);

        lua.PushString("SetFlicker");
        lua.PushCSharpFunction(SetFlicker);
        lua.SetTable(method_table);

        lua.PushString("SetButtonColorNormalColor");
        lua.PushCSharpFunction(SetButtonColorNormalColor);
        lua.SetTable(method_table);

        lua.PushString("SetButtonColorHoverColor");
        lua.PushCSharpFunction(SetButtonColorHoverColor);
        lua.SetTable(method_table);

        lua.PushString("SetButtonColorPressedColor");
        lua.PushCSharpFunction(SetButtonColorPressedColor);
        lua.SetTable(method_table);

        lua.PushString("GetGameObjectPosition");
        lua.PushCSharpFunction(GetGameObjectPosition);
        lua.SetTable(method_table);
        
        lua.PushString("SetPosition");
        lua.PushCSharpFunction(SetPosition);
        lua.SetTable(method_table);

        lua.PushString("SyncWWW");
        lua.PushCSharpFunction(SyncWWW);
        lua.SetTable(method_table);

        lua.PushString("PlayTweenPosition");
        lua.PushCSharpFunction(PlayTweenPosition);
        lua.SetTable(method_table);

        lua.PushString("GetGameObjectSize");
        lua.PushCSharpFunction(GetGameObjectSize);
        lua.SetTable(method_table);

        lua.PushString("GetLocalPosition");
        lua.PushCSharpFunction(GetLocalPosition);
        lua.SetTable(method_table);

        lua.PushString("ClearTexture");
        lua.PushCSharpFunction(ClearTexture);
        lua.SetTable(method_table);

        lua.PushString("ScrollViewMoveToLast");
        lua.PushCSharpFunction(ScrollViewMoveToLast);
        lua.SetTable(method_table);

        lua.PushString("PlayFormCloseAnimation");
        lua.PushCSharpFunction(PlayFormCloseAnimation);
        lua.SetTable(method_table);

        lua.PushString("SetExpProgressBar");
        lua.PushCSharpFunction(SetExpProgressBar);
        lua.SetTable(method_table);

        lua.PushString("PlayExpAnimation");
        lua.PushCSharpFunction(PlayExpAnimation);
        lua.SetTable(method_table);

        lua.PushString("SetAnChors");
        lua.PushCSharpFunction(SetAnChors);
        lua.SetTable(method_table);

        lua.PushString("AddLanguage");
        lua.PushCSharpFunction(AddLanguage);
        lua.SetTable(method_table);

        lua.PushString("SetLanguage");
        lua.PushCSharpFunction(SetLanguage);
        lua.SetTable(method_table);

        lua.PushString("AnimationIsPlaying");
        lua.PushCSharpFunction(AnimationIsPlaying);
        lua.SetTable(method_table);

        lua.PushString("SetInputText");
        lua.PushCSharpFunction(SetInputText);
        lua.SetTable(method_table);

        lua.PushString("IsNull");
        lua.PushCSharpFunction(IsNull);
        lua.SetTable(method_table);

        lua.PushString("DrawStar");
        lua.PushCSharpFunction(DrawStar);
        lua.SetTable(method_table);

        lua.PushString("DrawLine");
        lua.PushCSharpFunction(DrawLine);
        lua.SetTable(method_table);

        lua.PushString("DrawAreaLine");
        lua.PushCSharpFunction(DrawAreaLine);
        lua.SetTable(method_table);

        lua.PushString("DrawStarColor");
        lua.PushCSharpFunction(DrawStarColor);
        lua.SetTable(method_table);

        lua.PushString("SetStarChartSize");
        lua.PushCSharpFunction(SetStarChartSize);
        lua.SetTable(method_table);

        lua.PushString("SetStarFlashing");
        lua.PushCSharpFunction(SetStarFlashing);
        lua.SetTable(method_table);

        lua.PushString("SetStarFlag");
        lua.PushCSharpFunction(SetStarFlag);
        lua.SetTable(method_table);

        lua.PushString("AddExcludePanelToDimmer");
        lua.PushCSharpFunction(AddExcludePanelToDimmer);
        lua.SetTable(method_table);

        lua.PushString("AddURLTexture");
        lua.PushCSharpFunction(AddURLTexture);
        lua.SetTable(method_table);
    }
}
