/*
 * Shows a text-entry panel with a label, a text box and two buttons, checks what the user typed
 * and hands the result back to the canvas that opened it. Init builds and positions the components
 * and must run before either Show; only the constructor with arguments calls it. Both Show
 * overloads save the canvas and its four soft labels, make this panel current and clear end_.
 * ComponentAction validates the input, fills result_, returns the display to the saved canvas and
 * sets end_. It then calls the handler and restores the soft labels, or calls Start again so the
 * panel keeps taking input.
 */
using bririlin.unity.panel;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;

namespace dalviren.panel
{
  /// <summary>
  /// 文字入力をおこなうパネルを表現するクラスです。
  /// </summary>
  public class MainPanel : FepPanel
  {
    /// <summary>
    /// パネルが完了したときのイベントハンドラを定義するデリゲートです。
    /// </summary>
    public delegate void OnFinishMethod(string result);

    private Label lbl1;
    private TextBox txtBox;
    private Button btn;
    private Button btn2;
    private Canvas bkCanvas_;
    private int maxLength_;
    /// <summary>
    /// Characters refused on OK; SetProhibition replaces them.
    /// </summary>
    private char[] prohibition_ = new char[] { '/', '|', '<', '>' };
    private string itemName_ = "名称";
    private bool trim_ = false;
    /// <summary>
    /// Set only by ComponentAction; the blocking Show polls it.
    /// </summary>
    private bool end_ = false;
    /// <summary>
    /// 入力した結果の値を取得出来ます。
    /// </summary>
    public string result_ = null;
    /// <summary>
    /// デフォルトで与えた値を取得出来ます。
    /// </summary>
    public string defaultText_ = null;
    /// <summary>
    /// 入力値がデフォルトから変更されなかった場合に結果として返す元の値です。
    /// </summary>
    public string originalText_ = null;
    private OnFinishMethod onFinishMethod_ = null;
    private bool endMark_ = true;
    private int inputMode_ = 2;
    /// <summary>
    /// Soft labels of the calling canvas, saved by Show and put back once the panel ends.
    /// </summary>
    private string[] bkSoftLabels_ = new string[4];

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public MainPanel()
    {
    }

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    /// <param name="label">ラベル</param>
    /// <param name="defaultText">デフォルトテキスト値</param>
    /// <param name="maxLength">入力可能な最大文字数</param>
    /// <param name="inputMode">入力モード</param>
    /// <param name="itemName">エラー通知で使用する対象物名称</param>
    public MainPanel(string label, string defaultText, int maxLength = 14, int inputMode = 2, string itemName = null)
    {
      Init(label, defaultText, maxLength, inputMode, itemName);
    }

    private void Init(string label, string defaultText, int maxLength, int inputMode, string itemName)
    {
      originalText_ = defaultText;
      maxLength_ = maxLength;
      inputMode_ = inputMode;
      if (itemName != null)
      {
        itemName_ = itemName;
      }
      if (inputMode != 2)
      {
        endMark_ = false;
        trim_ = true;
      }
      lbl1 = new Label(label);
      txtBox = new TextBox(defaultText, 20, 1, 0);
      txtBox.SetInputMode(inputMode);
      txtBox.SetMaxLength(maxLength);
      btn = new Button("决定");
      btn2 = new Button("返回");

      // Read back from the text box after the limits are applied; on OK an unchanged text is
      // compared with this value.
      this.defaultText_ = txtBox.GetText();
      // With no layout manager, the SetLocation calls below alone place the components.
      SetLayoutManager(null);

      // All components are centred horizontally. The label ends 16 px above the vertical centre
      // and the text box starts 12 px above it, leaving a 4 px gap. Both buttons start 4 px below
      // the text box, with an 8 px gap between them at the centre line.
      lbl1.SetLocation(GetWidth() / 2 - lbl1.GetWidth() / 2, GetHeight() / 2 - lbl1.GetHeight() - 16);
      txtBox.SetLocation(GetWidth() / 2 - txtBox.GetWidth() / 2, GetHeight() / 2 - 16 + 4);
      btn.SetLocation(GetWidth() / 2 - btn.GetWidth() - 4, GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);
      btn2.SetLocation(GetWidth() / 2 + 4, GetHeight() / 2 + txtBox.GetHeight() - 16 + 8);
      Add(lbl1);
      Add(txtBox);
      Add(btn);
      Add(btn2);
      // Routes component events to ComponentAction.
      SetComponentListener(this);
    }

    /// <summary>
    /// パネルをキャンバスに登録し、かつ表示を指示するメソッドです。
    /// 入力が完了するまで処理をブロックします。
    /// また将来的には廃止の可能性があります。
    /// </summary>
    /// <param name="canvas">キャンバス</param>
    /// <returns>ダイアログの操作に従う実行結果</returns>
    /// <seealso cref="Show(Canvas, OnFinishMethod)"/>
    [System.Obsolete("入力パネルはiPhone対応に向けて処理をブロックさせず、第二引数にイベントハンドラを指定する方式に書き換えてください。")]
    public virtual string Show(Canvas canvas)
    {
      bkCanvas_ = canvas;
      bkSoftLabels_[0] = canvas.GetSoftLabel(0);
      bkSoftLabels_[1] = canvas.GetSoftLabel(1);
      bkSoftLabels_[2] = canvas.GetSoftLabel(2);
      bkSoftLabels_[3] = canvas.GetSoftLabel(3);
      FepPanel.Display.SetCurrent(this);
      SetSoftLabel(0, "");
      SetSoftLabel(1, "");
      end_ = false;
      // Redraws and sleeps until ComponentAction sets end_, so this call returns only after OK
      // passes or another component is clicked.
      while (!end_)
      {
        Show();
        IApplication.Sleep(1);
      }
      return result_;
    }
       

    /// <summary>
    /// パネルをキャンバスに登録し、かつ表示を指示するメソッドです。
    /// </summary>
    /// <param name="canvas">キャンバス</param>
    /// <param name="onFinishMethod">パネルが完了した際のイベントハンドラ</param>
    public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod)
    {
      bkCanvas_ = canvas;
      bkSoftLabels_[0] = canvas.GetSoftLabel(0);
      bkSoftLabels_[1] = canvas.GetSoftLabel(1);
      bkSoftLabels_[2] = canvas.GetSoftLabel(2);
      bkSoftLabels_[3] = canvas.GetSoftLabel(3);
      // Blanks the canvas soft labels while the panel is up; the copies saved above are restored
      // in ComponentAction.
      canvas.SetSoftLabel("", "", null, null);
      canvas.UpdateSoftLabel();
      FepPanel.Display.SetCurrent(this);
      end_ = false;
      onFinishMethod_ = onFinishMethod;
      Start();
    }

    /// <summary>
    /// 自パネルの中に配属されたコンポーネントに、コンポーネント動作を伝達するメソッドです。
    /// 内容を書き換えることで、当該コンポーネント上の動作をカスタマイズ出来ます。
    /// </summary>
    /// <param name="c">制御するコンポーネント</param>
    /// <param name="type">呼び出しのタイプ</param>
    /// <param name="param">パラメータ（呼び出しのタイプ内に定義された動作から指示できる値）</param>
    public override void ComponentAction(Component c, int type, int param)
    {
      int check = 0;
      if (type == 1)
      { // クリックされた時
        if (c == btn)
        { // OKボタンがクリックされた時
          // Newlines become spaces before any check, so they count as ordinary characters.
          string text = txtBox.GetText().Replace('\n', ' ');
          if (trim_)
          {
            text = text.Trim();
          }
          // The checks run in order and later ones overwrite check. Empty input (3) wins over a
          // refused character (2), which wins over excess length (1). For example, "a/b" that is
          // also too long reports the refused character.
          check = 0;
          if (GetStringLength(text) > maxLength_)
          {
            check = 1;
          }
          for (int i = 0; i < prohibition_.Length; i++)
          {
            if (text.IndexOf(prohibition_[i]) != -1)
            {
              check = 2;
              break;
            }
          }
          if (StringEx.Length(text.Trim(new char[] { '\u0008' }).Trim()) == 0)
          {
            check = 3;
          }
          if (check == 0)
          {
            result_ = text;
            if (result_.Equals(defaultText_))
            {
              result_ = originalText_;
            }
            else
            {
              result_ += "\u0008";
            }
            while (!endMark_ && result_.EndsWith("\u0008", System.StringComparison.Ordinal))
            {
              result_ = StringEx.SubstringJ(result_, 0, StringEx.Length(result_) - 1);
            }
            FepPanel.Display.SetCurrent(bkCanvas_);
            end_ = true;
          }
          else if (check == 1)
          {
            // With maxLength_ 14, the message shows 7 in Japanese with input mode 2, and 14 in any
            // other mode.
            int length = maxLength_;
            if (Language.Japanese())
            {
              length = length / 2;
            }
            string info = "请控制在全角<0>字以内";
            if (inputMode_ != 2)
            {
              info = "请控制在<0>字以内";
              length = maxLength_;
            }
            Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
            dialog.SetText(StringUtil.Replace(Language.TranslateText(info, true), JString.ValueOf(length)));
            dialog.Show();
          }
          else if (check == 2)
          {
            Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
            string info = "";
            // Builds a space-separated list, such as "/ | < >" for the default characters.
            for (int i = 0; i < prohibition_.Length; i++)
            {
              if (StringEx.Length(info) > 0)
              {
                info += " ";
              }
              info = info + prohibition_[i];
            }
            dialog.SetText(StringUtil.Replace(Language.TranslateText("系统的理由上 <0> 无法使用", true), info));
            dialog.Show();
          }
          else if (check == 3)
          {
            Dialog dialog = new Dialog(1, "ﾒｯｾｰｼﾞ");
            dialog.SetText(StringUtil.Replace(Language.TranslateText("请输入<0>", true), itemName_));
            dialog.Show();
          }
        }
        else
        { // NOボタンがクリックされた時
          // A click on any component other than btn cancels, leaving result_ null.
          result_ = null;
          FepPanel.Display.SetCurrent(bkCanvas_);
          end_ = true;
        }
      }
      // The handler runs before the soft labels are restored. No further Start is issued, so the
      // panel stops taking input.
      if (end_)
      {
        if (onFinishMethod_ != null)
        {
          onFinishMethod_(result_);
        }
        bkCanvas_.SetSoftLabel(bkSoftLabels_[0], bkSoftLabels_[1], bkSoftLabels_[2], bkSoftLabels_[3]);
        return;
      }
      // Reached after an error dialog or a non-click event, re-arming the panel for more input.
      Start();
    }

    /// <summary>
    /// 禁止文字列を設定します。
    /// </summary>
    /// <param name="words">禁止文字列</param>
    public void SetProhibition(char[] words)
    {
      // Null clears the list, so the refused-character check never fires.
      if (words == null)
      {
        prohibition_ = new char[0];
      }
      else
      {
        prohibition_ = new char[words.Length];
        // Copies the array, so later changes to the caller's array do not affect the check.
        JSystem.Arraycopy(words, 0, prohibition_, 0, words.Length);
      }
    }

    /// <summary>
    /// エラー通知で使用する対象物名称を設定します。
    /// </summary>
    /// <param name="name">文字列</param>
    public void SetItemName(string name)
    {
      itemName_ = name;
    }

    /// <summary>
    /// 最終要素が区切り文字列を参照することを許可するか指定します。
    /// </summary>
    /// <param name="enable">許可する場合はTrue。その逆はFalse</param>
    public void SetEndMark(bool enable)
    {
      endMark_ = enable;
    }

    /// <summary>
    /// 画面を閉じる際に入力値のトリムを自動で実行するかを指定します。
    /// </summary>
    /// <param name="enable">自動で実行する場合はTrue。その逆はFalse</param>
    public void SetTrim(bool enable)
    {
      // When true, the text is trimmed on OK before the length, character and empty checks.
      trim_ = enable;
    }
  }
}
