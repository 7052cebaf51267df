/*
 * Level metadata editor. Init takes the PW_Level from the state's extra, sets the current user as
 * author, fills the title and description fields (with placeholders when empty) and shows the
 * thumbnail and color. FixedUpdate keeps the validate button in step with the title. Validating
 * writes the texts back, clears the meshes, adds the level to the local list, saves it and moves
 * to the publish state. The editColor property opens a panel of randomly tinted buttons, and
 * picking one copies its color into the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StateEditLevel : StateProcess
{
    private PW_Level level;

    public InputField inputTitle;
    public InputField inputDescription;
    public RawImage image;

    public Button button_Validate;
    public GameObject text_indix;

    public GameObject panelButtons;
    public GameObject buttons;
    public Image backgroundColor;

    bool _editColor = false;
    /// <summary>
    /// Setting it true shows the color panel with fresh random tints; setting it false restores the
    /// background from the level's color and hides the panel.
    /// </summary>
    bool editColor
    {
        get
        {
            return _editColor;
        }
        set
        {
            _editColor = value;
            if (value == true)
            {
                panelButtons.SetActive(true);

                // Random color for all buttons on panelColors
                for (int i = 0; i < buttons.transform.childCount; i++)
                {
                    Transform t = buttons.transform.GetChild(i);
                    if (t != null)
                    {
                        Image img = t.GetComponent<Image>();
                        // Squaring each random channel favours darker tints: a draw of 0.5 becomes
                        // 0.25.
                        img.color = new Color(Mathf.Pow(UnityEngine.Random.value, 2), Mathf.Pow(UnityEngine.Random.value, 2), Mathf.Pow(UnityEngine.Random.value, 2));
                    }
                }
            }
            else
            {
                backgroundColor.color = level.color.GetColor();
                panelButtons.SetActive(false);
            }

        }
    }

    public override void Init()
    {
        // Never enter here, View 'EditLevel' is no longer used
        Debug.LogError("No way to be here");

        // Get Extra param
        level = (PW_Level)this.extra;
        level.author.ID = Game.instance.gameData.user.ID;
        level.author.name = Game.instance.gameData.user.name;

        if (level.name != null && level.name.Length > 0)
        {
            inputTitle.text = level.name;
        }
        else
        {
            inputTitle.text = "<SET NAME>";
        }

        if (!String.IsNullOrEmpty(level.description))
        {
            inputDescription.text = level.description;
        }
        else
        {
            inputDescription.text = "<SET DESCRIPTION>";
        }
        

        // The hint shows for the placeholder or a title under 5 characters, while FixedUpdate uses
        // under 4.
        if (inputTitle.text == "<SET NAME>" || inputTitle.text.Length < 5)
        {
            text_indix.gameObject.SetActive(true);
        }
        else
        {
            text_indix.gameObject.SetActive(false);
        }

        level.LoadThumb(image);
        backgroundColor.color = level.color.GetColor();
        panelButtons.SetActive(false);
    }

    public void FixedUpdate()
    {
        // The validate button shows only for a title of at least 4 characters that is not the
        // placeholder.
        if (inputTitle.text == "<SET NAME>" || inputTitle.text.Length < 4)
        {
            button_Validate.gameObject.SetActive(false);
            text_indix.gameObject.SetActive(true);
        }
        else
        {
            button_Validate.gameObject.SetActive(true);
            text_indix.gameObject.SetActive(false);
        }
    }

    public override void Exit()
    {

    }
    public void OnClickClose()
    {
        AudioInterface.PlayAudio(AUDIO_TYPE.AUDIO_05_MENU_BACKWARD);
        Process.SetState(typeof(StateBuildSetup), this.level);
    }
    public void OnClickValidate()
    {
        if (this.level != null)
        {
            if (GoogleAnalytics.instance)
            {
                GoogleAnalytics.LogEvent("CreateLevel", this.level.config.mode.ToString(), String.Empty, -33333);
            }

            level.name = inputTitle.text;
            // The placeholder description is stored as an empty string.
            if (inputDescription.text != "<SET DESCRIPTION>")
            {
                level.description = inputDescription.text;
            }
            else
            {
                level.description = String.Empty;
            }


            // Force recompute mesh
            level.ClearMeshes();

            Data.instance.AddNewLevel(level, LIST_LEVEL_TYPE.LOCAL);
            level.SaveAll();

            Process.SetState(typeof(StateBuildPublish), this.level);
        }
    }

    public void OnClickChangeColor(int nb)
    {
        // Buttons are found by the name "Button_" plus nb.
        Transform t = buttons.transform.Find("Button_" + nb);
        if (t != null)
        {
            Image img = t.GetComponent<Image>();
            // The color is set before editColor goes false, because that setter repaints the
            // background from the level's color.
            level.color.Set(img.color);
            this.editColor = false;
        }
    }

    public void OnClickOpenColorPanel()
    {
        this.editColor = !this.editColor;
    }
}
