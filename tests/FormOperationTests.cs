// The form operations of UIOperater, called from Lua on a form made by AddForm.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XGame.UI;
using Xunit;

public class FormOperationTests : IDisposable
{
    /// <summary>
    /// The prefab for UI/Ops.prefab, one object per line: its path, its component names and
    /// key=value settings. A name given twice adds two components of that type, reached through
    /// GetComponents, as with colors, bar and abar.
    /// </summary>
    const string Prefab = @"Ops UIPanel UIWidget FackScrollAnime
Ops/title UILabel
Ops/plain
Ops/count UILabel text=10
Ops/input UIInput
Ops/chat UITextList
Ops/check UIButton UIToggle activeSprite=Ops/check/mark value=True
Ops/check/mark UISprite
Ops/send UIButton InputTextInfo
Ops/send/name UIInput value=Ann
Ops/send/mail UIInput value=a@b
Ops/colors UIButtonColor UIButtonColor
Ops/bar UISlider UISlider
Ops/abar UISlider UISlider value=0.6 AnimedProcessBar AnimedProcessBar
Ops/abar/text UILabel
Ops/abar/text2 UILabel
Ops/box UIWidget width=40 height=20
Ops/left
Ops/left/gem UISprite
Ops/right localPosition=9,9
Ops/right/coin localPosition=5,5 UISprite
Ops/list UIGrid arrangement=Vertical cellHeight=80
Ops/view UIScrollView UIPanel height=100
Ops/view/grid UIGrid arrangement=Vertical cellHeight=80 UICenterOnChild
Ops/menu UIClickMenu
Ops/menu/ma
Ops/menu/mb localPosition=0,50
Ops/front UISprite depth=1
Ops/back UISprite depth=5
Ops/over UISprite
Ops/over/child UISprite
Ops/tex UITexture
Ops/sprite UISprite
Ops/web UITexture DownloadTexture
Ops/anim Animation clips=open,close
Ops/tween UISprite
Ops/flick UISprite
Ops/lang UIPopupList";

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets its
    /// own World and form.
    /// </summary>
    readonly World w = new World();
    readonly GameObject form;
    readonly List<List<object>> heard = new List<List<object>>();
    /// <summary>
    /// Event names passed to Listen, so Dispose can take Hear off each; EventManager's listeners
    /// are static and would outlive the test.
    /// </summary>
    readonly List<string> listening = new List<string>();

    public FormOperationTests()
    {
        w.Bundle("ui_ops", 1, false, "UI/Ops.prefab", Prefab, "UI/Item.prefab", "Item UILabel");
        w.Bundle("tex", 1, false, "Tex/bg.png", "x");
        // The Lua global form holds what AddForm made; its object is found under FormManager's
        // transform by the prefab's root name Ops.
        w.Start("form = AddForm('UI/Ops.prefab')");
        form = FormManager.Ins().transform.Find("Ops").gameObject;
    }

    public void Dispose()
    {
        foreach (string name in listening)
            EventManager.RemoveListener(name, Hear);
        w.Dispose();
    }

    void Listen(string name)
    {
        listening.Add(name);
        EventManager.AddListener(name, Hear);
    }

    void Hear(QueuedAPICall.RequestData calldata, string err, List<object> data)
    {
        // Tests read the second item of data as the table sent from Lua.
        heard.Add(data);
    }

    GameObject Obj(string path)
    {
        return form.transform.Find(path).gameObject;
    }

    T Get<T>(string path) where T : Component
    {
        return Obj(path).GetComponent<T>();
    }

    /// <summary>
    /// Timed effects are checked by counting frames run through PlayerLoop.RunFrame.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame();
    }

    [Fact]
    public void Texts()
    {
        // SetText receives backslash-n, backslash-t and a doubled backslash before n. It turns
        // backslash-n into a newline and backslash-t into a tab, but the doubled backslash into
        // one, so the label ends with a backslash and n. It returns false for plain, which has no
        // UILabel, and raises an error for nil text.
        World.Lua(@"assert(form:SetText('title', 'Hi\\nthere\\t\\\\n') == true)
            assert(form:SetText('plain', 'x') == false)
            assert(pcall(form.SetText, form, 'title', nil) == false)
            form:SetLabelSmart('count', '40')
            form:SetLabelColor('title', 255, 0, 0, 255)
            form:SetInputText('input', 'typed')
            form:AddChatMsg('chat', 'a') form:AddChatMsg('chat', 'b')");
        Assert.Equal("Hi\nthere\t\\n", Get<UILabel>("title").text);
        // SetLabelColor takes 0–255 parts, so 255 becomes 1 and 0 stays 0.
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Get<UILabel>("title").color);
        Assert.Equal("typed", Get<UIInput>("input").value);
        Assert.Equal(new[] { "a", "b" }, Get<UITextList>("chat").lines);
        World.Lua("form:ClearChatMsg('chat')");
        Assert.Empty(Get<UITextList>("chat").lines);

        // SetLabelSmart counts from the old number 10 toward 40: one frame leaves it in between,
        // and 15 more reach 40.
        UILabel count = Get<UILabel>("count");
        Assert.Equal("10", count.text);
        Frames(1);
        int step = int.Parse(count.text);
        Assert.InRange(step, 11, 39);
        Frames(15);
        Assert.Equal("40", count.text);
        // Text that is not a number is shown at once and ends any running count, so "full"
        // survives 15 more frames.
        World.Lua("form:SetLabelSmart('count', '5') form:SetLabelSmart('count', 'full')");
        Assert.Equal("full", count.text);
        Frames(15);
        Assert.Equal("full", count.text);
    }

    [Fact]
    public void ButtonEnableAndToggle()
    {
        UIButton button = Get<UIButton>("check");
        UISprite mark = Get<UISprite>("check/mark");
        // Disabling the button paints its toggle mark with the button's disabledColor.
        World.Lua("form:SetButtonEnable('check', false)");
        Assert.False(button.isEnabled);
        Assert.Equal(button.disabledColor, mark.color);
        // SetToggle returns true where there is a UIToggle; after re-enabling, the unchecked mark
        // is white with alpha 0.
        World.Lua("assert(form:SetToggle('check', false) == true) form:SetButtonEnable('check', true)");
        Assert.True(button.isEnabled);
        Assert.False(Get<UIToggle>("check").value);
        Assert.Equal(new Color(1f, 1f, 1f, 0f), mark.color);
        // title has no UIToggle, so SetToggle reports false.
        World.Lua("assert(form:SetToggle('title', true) == false)");
    }

    [Fact]
    public void ClickFiresWithInputTextsThenWaitsTheDelay()
    {
        Listen("Test.Ops.Send");
        GameObject send = Obj("send");
        // { id = 7 } becomes the event's data, and 0.5 is how long the button stays disabled after
        // a click.
        World.Lua("form:AddButtonClickEvent('send', 'Test.Ops.Send', { id = 7 }, 0.5)");
        send.SendMessage("OnClick");
        // id arrives as a double, as Lua numbers do, and Text holds the values of send's UIInput
        // children in order.
        Dictionary<object, object> exdata = (Dictionary<object, object>)Assert.Single(heard)[1];
        Assert.Equal(7.0, exdata["id"]);
        Assert.Equal(new[] { "Ann", "a@b" }, (string[])exdata["Text"]);
        Assert.False(send.GetComponent<UIButton>().isEnabled);
        // A click while disabled fires nothing and logs "Click a disabled button."
        send.SendMessage("OnClick");
        Assert.Single(heard);
        Assert.Contains("Click a disabled button.", w.Log.ToString());
        // The 0.5 s wait ends between frames 15 and 17: still disabled after 14, enabled within 3
        // more.
        Frames(14);
        Assert.False(send.GetComponent<UIButton>().isEnabled);
        Assert.True(World.Run(() => send.GetComponent<UIButton>().isEnabled, 3));
        send.SendMessage("OnClick");
        Assert.Equal(2, heard.Count);
    }

    [Fact]
    public void RemovedClickFiresNothingAndCommonEventIsKept()
    {
        Listen("Test.Ops.Title");
        // RemoveButtonClickEvent undoes title's click event. AddCommonEvent stores the event name
        // and data in title's ObjectUserData, but send, which has a click event, gets no
        // CommonEvent.
        World.Lua(@"form:AddButtonClickEvent('title', 'Test.Ops.Title', {})
            form:RemoveButtonClickEvent('title')
            form:AddCommonEvent('title', 'Test.Ops.Common', { k = 'v' })
            form:AddButtonClickEvent('send', 'Test.Ops.Send', {})
            form:AddCommonEvent('send', 'Test.Ops.Common', {})");
        Obj("title").SendMessage("OnClick");
        Assert.Empty(heard);
        Assert.Equal("Test.Ops.Common", ObjectUserData.GetString(Obj("title"), "CommonEvent"));
        Assert.Equal("v", ((Dictionary<object, object>)ObjectUserData.Get(Obj("title"))["CommonEvtData"])["k"]);
        Assert.Null(ObjectUserData.GetString(Obj("send"), "CommonEvent"));
    }

    [Fact]
    public void ButtonColorsByIndex()
    {
        // The last argument picks the UIButtonColor counting from 1; without it the first is
        // changed, and colors[0] keeps its white default.
        World.Lua(@"form:SetButtonColorNormalColor('colors', 255, 0, 0, 255, 2)
            form:SetButtonColorHoverColor('colors', 0, 255, 0, 255)
            form:SetButtonColorPressedColor('colors', 0, 0, 255, 255, 2)");
        UIButtonColor[] colors = Obj("colors").GetComponents<UIButtonColor>();
        Assert.Equal(Color.white, colors[0].defaultColor);
        Assert.Equal(new Color(1f, 0f, 0f, 1f), colors[1].defaultColor);
        Assert.Equal(new Color(0f, 1f, 0f, 1f), colors[0].hover);
        Assert.Equal(new Color(0f, 0f, 1f, 1f), colors[1].pressed);
    }

    [Fact]
    public void ProgressBarsSetOrAnimate()
    {
        // SetProgressBar returns false when the index is past the object's sliders: bar has two,
        // so 3 fails. With the fourth argument true, the slider moves over several frames.
        World.Lua(@"assert(form:SetProgressBar('bar', 0.5, 2) == true)
            assert(form:SetProgressBar('bar', 0.5, 3) == false)
            assert(form:SetProgressBar('abar', 1, 3, true) == false)
            assert(form:SetProgressBar('abar', 1, 1, true) == true)");
        Assert.Equal(0.5f, Obj("bar").GetComponents<UISlider>()[1].value);
        UISlider slider = Get<UISlider>("abar");
        Frames(2);
        Assert.InRange(slider.value, 0.01f, 0.99f);
        World.Run(() => slider.value == 1f);
        Assert.Equal(1f, slider.value);
        Assert.Equal("1/1", Get<UILabel>("abar/text").text);

        // The second bar moves the second slider and label alone.
        World.Lua("assert(form:SetProgressBar('abar', 0.9, 2, true) == true)");
        UISlider second = Obj("abar").GetComponents<UISlider>()[1];
        World.Run(() => second.value == 0.9f);
        Assert.Equal(0.9f, second.value);
        Assert.Equal(1f, slider.value);
        Assert.Equal("0.9/0.9", Get<UILabel>("abar/text2").text);
        Assert.Equal("1/1", Get<UILabel>("abar/text").text);
    }

    [Fact]
    public void StateAndGeometry()
    {
        // SetActive returns no values, so select('#') counts 0, and its 0.2 keeps send's button
        // disabled that long. ExchangeGameObject swaps the parents of gem and coin, and SetAnChors
        // takes a target and four anchor values.
        World.Lua(@"assert(select('#', form:SetActive('title', false)) == 0)
            assert(form:IsActive('title') == false)
            form:SetActive('send', true, 0.2)
            form:SetName('plain', 'renamed')
            form:SetScale('box', 2, 3, 1)
            form:SetPosition('box', 10, 20)
            local p = form:GetGameObjectPosition('box')
            local l = form:GetLocalPosition('box')
            local s = form:GetGameObjectSize('box')
            assert(p.x == 10 and p.y == 20 and l.x == 10 and l.y == 20)
            assert(s.w == 40 and s.h == 20)
            form:ExchangeGameObject('gem', 'coin')
            form:SetActive('title', true)
            form:SetAnChors('box', 'title', 1, 2, 3, 4)
            form:SetFullScreenAnchor()");
        // Child index 1, formerly plain, now carries the new name.
        Assert.Equal("renamed", form.transform.GetChild(1).name);
        UIButton send = Get<UIButton>("send");
        Assert.False(send.isEnabled);
        // The 0.2 s wait ends within 7 frames.
        Assert.True(World.Run(() => send.isEnabled, 7));
        Assert.Same(Obj("right").transform, Obj("right/gem").transform.parent);
        Assert.Equal(new Vector3(9f, 9f, 0f), Obj("right/gem").transform.position);
        Assert.NotNull(Obj("left/coin"));
        UIWidget box = Get<UIWidget>("box");
        // The last anchor value, 4, becomes topAnchor.
        Assert.Same(Obj("title"), box.anchorTarget);
        Assert.Equal(4, box.topAnchor);
        // SetFullScreenAnchor anchors the form's own widget to the parent of FormManager's object.
        Assert.Same(FormManager.Ins().transform.parent.gameObject, form.GetComponent<UIWidget>().anchorTarget);
    }

    [Fact]
    public void TableItemsAreAddedAndRemoved()
    {
        // Each AddButtonToTable adds a copy of UI/Item.prefab under list, named by its third
        // argument, and SetText finds it by that name; once removed, the name no longer resolves
        // and SetText raises an error.
        World.Lua(@"for i = 1, 3 do form:AddButtonToTable('list', 'UI/Item.prefab', 'item' .. i) end
            assert(form:SetText('item2', 'two') == true)
            form:RemoveButtonFromTable('item1')
            assert(pcall(form.SetText, form, 'item1', 'x') == false)");
        Transform list = Obj("list").transform;
        Assert.Equal(2, list.childCount);
        Assert.Equal("two", list.Find("item2").GetComponent<UILabel>().text);
        // RemoveAllButtonFromTable empties list, so item2 is gone too.
        World.Lua(@"form:RemoveAllButtonFromTable('list')
            assert(pcall(form.SetText, form, 'item2', 'x') == false)");
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void TablesAndScrollViewsAreLaidOut()
    {
        UIScrollView view = Get<UIScrollView>("view");
        // The view is moved and dragged first so ResetScrollView has something to undo.
        view.transform.localPosition = new Vector3(5f, 5f, 0f);
        view.dragY = 3f;
        World.Lua(@"for i = 1, 3 do form:AddButtonToTable('grid', 'UI/Item.prefab', 'row' .. i) end
            form:RepositionTable('grid')
            form:ResetScrollView('view')
            form:AddDrag('view')
            form:SetActive('ma', false)
            form:RefreshClickMenu('menu')");
        Transform grid = Obj("view/grid").transform;
        // RepositionTable takes effect a frame later: row 3 is still at 0, then at 2 × -80 = -160,
        // one cellHeight per row downward.
        Assert.Equal(new Vector3(0f, 0f, 0f), grid.GetChild(2).localPosition);
        Frames(1);
        Assert.Equal(new Vector3(0f, -160f, 0f), grid.GetChild(2).localPosition);
        Assert.Equal(new Vector3(0f, 0f, 0f), view.transform.localPosition);
        Assert.Equal(0f, view.dragY);
        // UICenterOnChild centres on the first row.
        Assert.Same(grid.GetChild(0).gameObject, Get<UICenterOnChild>("view/grid").centeredObject);
        Assert.NotNull(Get<UIDragScrollView>("view"));
        // With ma hidden, RefreshClickMenu moves mb up into the first slot at (0,0).
        Assert.Equal(new Vector3(0f, 0f, 0f), Obj("menu/mb").transform.localPosition);
        World.Lua("form:ScrollViewMoveToLast('view')");
        Frames(1);
        // 140 fits three 80-high rows, 240, less the view panel's height of 100.
        Assert.Equal(140f, view.dragY);
    }

    [Fact]
    public void DepthsFollowTheirObjects()
    {
        UISprite front = Get<UISprite>("front"), back = Get<UISprite>("back");
        // BringForward lifts front above back after a frame; an unknown name is a Lua error.
        World.Lua(@"form:BringForward('front')
            assert(pcall(form.BringForward, form, 'none') == false)");
        Frames(1);
        Assert.True(front.depth > back.depth);
        // BringForward2 and BringForwardOnObject lift back past front, with over/child one above
        // back.
        World.Lua("form:BringForward2('back') form:BringForwardOnObject('over', 'back')");
        Frames(1);
        Assert.True(back.depth > front.depth);
        Assert.Equal(back.depth + 1, Get<UISprite>("over/child").depth);

        // AddDepthOffset ties over and its child to front's depth plus 1; with nil and true it
        // ties flick to the form panel's depth plus 1, starting at 1.
        World.Lua("form:AddDepthOffset('over', 'front') form:AddDepthOffset('flick', nil, true) form:AddExcludePanelToDimmer('view')");
        Frames(1);
        Assert.Equal(front.depth + 1, Get<UISprite>("over").depth);
        Assert.Equal(front.depth + 1, Get<UISprite>("over/child").depth);
        Assert.Equal(1, Get<UISprite>("flick").depth);
        // A frame after front gains 10, over still holds its old depth (front - 9), while flick
        // already follows the panel: 4 + 1 = 5.
        front.depth += 10;
        form.GetComponent<UIPanel>().depth = 4;
        Frames(1);
        Assert.Equal(front.depth - 9, Get<UISprite>("over").depth);
        Assert.Equal(5, Get<UISprite>("flick").depth);
        // Turning over off and on applies the offset again, giving front + 1.
        Obj("over").SetActive(false);
        Obj("over").SetActive(true);
        Assert.Equal(front.depth + 1, Get<UISprite>("over").depth);

        // The view panel is excluded from the dimmer and stays at alpha 1, while the form's panel
        // is dimmed to 0.5 until the dimmer is disabled.
        Assert.Equal(1f, Get<UIPanel>("view").alpha);
        Assert.Equal(0.5f, form.GetComponent<UIPanel>().alpha);
        UIDimmer.instance.enabled = false;
        Assert.Equal(1f, form.GetComponent<UIPanel>().alpha);
    }

    [Fact]
    public void TexturesAndSprites()
    {
        // Tex/Blank is loaded from this folder under the test binaries, which finally deletes.
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Tex");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Blank.png"), "");
        try
        {
            UITexture tex = Get<UITexture>("tex");
            string url = w.Uri + "tex_drd.unity3d";
            // The last four SetTexture arguments set uvRect, and a missing texture raises an
            // error; the texture AddURLTexture loads is named after its url.
            World.Lua(@"form:SetTexture('tex', 'Tex/Blank', 0, 0, 0.5, 0.5)
                assert(pcall(form.SetTexture, form, 'tex', 'Tex/None') == false)
                form:SetTextureColor('tex', 255, 0, 0, 255)
                form:SetSprite('sprite', 'gem')
                form:SetSpriteColor('sprite', 0, 255, 0, 255)
                form:AddURLTexture('web', '" + url + "')");
            Assert.Equal("Blank", tex.mainTexture.name);
            Assert.Equal(0.5f, tex.uvRect.width);
            Assert.Equal(new Color(1f, 0f, 0f, 1f), tex.color);
            Assert.Equal("gem", Get<UISprite>("sprite").spriteName);
            Assert.Equal(new Color(0f, 1f, 0f, 1f), Get<UISprite>("sprite").color);
            // ClearTexture disables the UITexture; AddRTDTexture loads Tex/bg.png from the tex
            // bundle and re-enables it some frames later.
            World.Lua("form:ClearTexture('tex')");
            Assert.False(tex.enabled);
            World.Lua("form:AddRTDTexture('tex', 'Tex/bg.png')");
            Assert.True(World.Run(() => tex.enabled));
            Assert.Equal("bg", tex.mainTexture.name);
            UITexture web = Get<UITexture>("web");
            Assert.True(World.Run(() => web.mainTexture != null));
            Assert.Equal(url, web.mainTexture.name);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void AnimationsPlayStopAndReport()
    {
        Listen("Test.Ops.Anim");
        Animation anim = Get<Animation>("anim");
        // IsAnimeStop fires state no_complete while the clip plays, after which the clip reads as
        // stopped, so the second call reports complete. PlayAnimation with false leaves nothing
        // playing.
        World.Lua(@"form:PlayAnimation('anim', 'open')
            assert(form:AnimationIsPlaying('anim', 'open') == true)
            form:IsAnimeStop('anim', 'open', 'Test.Ops.Anim')
            assert(form:AnimationIsPlaying('anim', 'open') == false)
            form:IsAnimeStop('anim', 'open', 'Test.Ops.Anim')
            form:PlayAnimation('anim', 'close')
            form:PlayAnimation('anim', 'close', false)");
        Assert.Equal(new object[] { "no_complete", "complete" }, heard.ConvertAll(d => ((Dictionary<object, object>)d[1])["state"]));
        Assert.False(anim.isPlaying);
        // FinishAnimation stops the clip at its end, normalizedTime 1.
        World.Lua("form:PlayAnimation('anim', 'open') form:FinishAnimation('anim')");
        Assert.False(anim.isPlaying);
        Assert.Equal(1f, anim["open"].normalizedTime);
    }

    [Fact]
    public void CloseAndScrollAnimations()
    {
        GameObject anim = Obj("anim");
        // The close animation keeps anim active until it ends. PlayScrollAnimation with 1 puts the
        // form at x = -1000 at once and slides it to 0; with 0 it starts from +1000.
        World.Lua("form:PlayFormCloseAnimation('anim') form:PlayScrollAnimation(1, 0.5)");
        Assert.True(anim.activeSelf);
        Assert.Equal(-1000f, form.transform.localPosition.x);
        Frames(8);
        Assert.InRange(form.transform.localPosition.x, -999f, -1f);
        Assert.True(World.Run(() => !anim.activeSelf));
        Assert.Equal(new Vector3(0f, 0f, 0f), form.transform.localPosition);
        World.Lua("form:PlayScrollAnimation(0, 0.5)");
        Assert.Equal(1000f, form.transform.localPosition.x);
    }

    [Fact]
    public void TweenAndFlicker()
    {
        GameObject tween = Obj("tween");
        UISprite flick = Get<UISprite>("flick");
        // Hiding tween first shows that PlayTweenPosition turns it back on.
        World.Lua(@"form:SetActive('tween', false)
            form:PlayTweenPosition('tween', 0.5, 0, 0, 100, 0, 0.5)
            form:SetFlicker('flick', 0.4, 0.2)");
        Assert.True(tween.activeSelf);
        Frames(6);
        Assert.InRange(tween.transform.localPosition.x, 1f, 99f);
        // By the sixth frame SetFlicker has brought flick's alpha to 0.2.
        Assert.Equal(0.2f, flick.alpha, 3);
        Frames(10);
        // After 16 frames the tween is at x = 100, and within 16 more the object is destroyed;
        // UnityEngine.Object's == counts a destroyed object as null.
        Assert.Equal(100f, tween.transform.localPosition.x);
        Assert.True(tween != null);
        Assert.True(World.Run(() => tween == null, 16));
        // SetFlicker with false stops it: alpha back to 1 and the TweenAlpha disabled.
        World.Lua("form:SetFlicker('flick', 0.4, 0.2, false)");
        Assert.Equal(1f, flick.alpha);
        Assert.False(flick.GetComponent<TweenAlpha>().enabled);
    }

    [Fact]
    public void LanguageList()
    {
        // AddLanguage appends to the popup's items, and SetLanguage picks the value.
        World.Lua("form:AddLanguage('lang', 'en') form:AddLanguage('lang', 'fr') form:SetLanguage('lang', 'fr')");
        Assert.Equal(new[] { "en", "fr" }, Get<UIPopupList>("lang").items);
        Assert.Equal("fr", Get<UIPopupList>("lang").value);
    }
}
