/*
 * Builds one card of a character-selection grid from a player prefab. Set must supply the prefab
 * first. Refresh then shows either a locked silhouette or a live 3D copy of the player, a star
 * rating from the saved score, and either a coin price (not yet bought) or a completion star.
 * After the first Refresh, playerControlMario points at the spawned copy rather than the prefab.
 * OnClick_Character sends a tap to the buy dialog, to a shake of the lock, or to selection and the
 * detail page. SetAnimate fades the card during the dialog's transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class Access_SelectPlayer : MonoBehaviour
{
    public Image image_player;
    public Image image_fond;
    public Text text_name;
    public Text text_title;
    public GameObject gameObject_locked;
    public GameObject gameObject_score;
    public GameObject gameObject_model3D;
    /// <summary>
    /// Parallel arrays with NB_STARS entries each; each full star sits over its empty star, so a
    /// narrowed full star shows a partial star.
    /// </summary>
    public Image[] image_starFull;
    public Image[] image_starEmpty;
    public GameObject gameObject_coin;
    public GameObject gameObject_star;
    public Text text_coin;

    public Color color_selected;
    public Color color_locked;
    public Material material_locked;

    public PlayerControlMario playerControlMario;
    Access_ChoosePlayer access_ChoosePlayer;

    const int NB_STARS = 5;

    //----------------------------------------------------------

    void PlayAnim(GameObject model3D, string anim)
    {
        var animator = model3D.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play(anim);
        }
        else
        {
            animator = model3D.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(anim);
            }
            else
            {
                var animation = model3D.GetComponentInChildren<Animation>();
                if(animation != null)
                    animation.Play(anim);
                else
                    Debug.Log("No Animation ");
            }
        }
    }

    //----------------------------------------------------------

    public void Refresh()
    {
        if (playerControlMario == null)
        {
            Debug.LogError("NULL playerControlMario");
            return;
        }
        // Only logs skins whose player type differs from the owner's; the card is still built.
        foreach (var skin in playerControlMario.skins)
        {
            if (skin.GetPlayerType() != playerControlMario.type)
            {
                Debug.Log("--- Incorrect type match ---");
            }
        }
        image_player.sprite = playerControlMario.icon;

        PLAYER_TYPE max = GameFlowService.instance.GetLastUnlockedPlayerType();

        // Enum order is the unlock order: any type after the last unlocked one is shown locked.
        if (playerControlMario.type > max)
        {
            gameObject_locked.SetActive(true);

            gameObject_score.SetActive(false);
            text_name.gameObject.SetActive(false);

            image_player.material = material_locked;
            image_player.color = color_locked;

            gameObject_coin.SetActive(false);
            gameObject_star.SetActive(false);
        }
        else
        {
            // Fully transparent white hides the 2D icon, because the 3D model is drawn in its
            // place.
            var c = Color.white;
            c.a = 0f;
            image_player.color = c;

            // The copy is made only once, as a child of the icon and scaled up 13 times; later
            // Refreshes reuse it.
            if (gameObject_model3D == null)
            {
                playerControlMario = GameObject.Instantiate(playerControlMario, image_player.transform);
                gameObject_model3D = playerControlMario.gameObject;
                gameObject_model3D.transform.localScale *= 13f;
            }

            // Reads the power from the current reference before switching to the model's own
            // component, then writes it onto that component. A power given through Set after the
            // model exists is carried over this way.
            var playerPower = playerControlMario.playerPower;
            playerControlMario = gameObject_model3D.GetComponent<PlayerControlMario>();
            playerControlMario.playerPower = playerPower;
            playerControlMario.SetPlayMode(false);
            playerControlMario.Init();

            PlayAnim(gameObject_model3D, "Stand");
            gameObject_model3D.transform.localPosition = new Vector3(0f, 0f, -80f);

            // A mask of -1 makes the GUI camera draw every layer, so the model on its layer is
            // visible.
            Game.instance.mainCameraGUI.cullingMask = -1;

            gameObject_locked.SetActive(false);

            gameObject_score.SetActive(true);
            text_name.gameObject.SetActive(true);

            if (Game.instance.gameData.playerType == playerControlMario.type)
            {
                image_fond.color = color_selected;
            }
            else
            {
                var t = Color.white;
                t.a = 0f;
                image_fond.color = t;
            }

            text_name.text = playerControlMario.name;

            float s = GameFlowService.instance.GetPlayerScore(playerControlMario.type);

            // Example: a score of 0.5 gives 2.5, so 2 full stars at 64 px. Star 2 then gets width
            // 0.5 * 64 = 32 over its empty star, and stars 3 and 4 show empty. A score of 1 fills
            // all 5 and skips the partial branch. A score above 1 is capped by the i < NB_STARS
            // test.
            int nbStars = (int)(s * NB_STARS);

            int i = 0;
            for (; i < nbStars && i < NB_STARS; ++i)
            {
                image_starFull[i].gameObject.SetActive(true);
                image_starFull[i].rectTransform.sizeDelta = new Vector2(64f, 64f);
            }
            if (i < NB_STARS)
            {
                // Fractional part of the scaled score; on an exact whole number it is 0, so the
                // partial star has zero width.
                float ns = (s * NB_STARS) % 1f;

                image_starFull[i].gameObject.SetActive(true);
                image_starEmpty[i].gameObject.SetActive(true);

                image_starFull[i].rectTransform.sizeDelta = new Vector2(ns * 64f, 64f);

                ++i;
                for (; i < NB_STARS; ++i)
                {
                    image_starFull[i].gameObject.SetActive(false);
                    image_starEmpty[i].gameObject.SetActive(true);
                }
            }

            // The default player counts as owned. Owned players get the completion star check; the
            // rest show their price.
            if (playerControlMario.type == PlayerInterface.DEFAULT_PLAYER_TYPE ||
                GameFlowService.instance.IsUnlocked(Unlocking.GetUnlockName(playerControlMario.type)))
            {
                gameObject_coin.SetActive(false);

                // The star needs a full score (s >= 1), the player's power unlocked if it has one,
                // and every skin set after index 0 unlocked. When a power or an extra set exists,
                // a saved full-unlock key is also required.
                bool isUnlocked = true;
                bool mustBeUnlocked = false;
                if (s < 1f)
                {
                    isUnlocked = false;
                }
                if (playerControlMario.playerPower != POWER_TYPE.NONE)
                {
                    mustBeUnlocked = true;
                    if (!GameFlowService.instance.IsUnlocked(Unlocking.GetUnlockName(playerControlMario.playerPower)))
                    {
                        isUnlocked = false;
                    }
                }
                if (isUnlocked)
                {
                    foreach (var skin in playerControlMario.skins)
                    {
                        for (int ss = 1; ss < skin.sets.Length; ++ss)
                        {
                            mustBeUnlocked = true;
                            if (!GameFlowService.instance.IsUnlocked(skin.GetUnlockName(ss)))
                            {
                                isUnlocked = false;
                                // Leaves only the current skin's loop; the remaining skins are
                                // still checked, but isUnlocked stays false.
                                break;
                            }
                        }
                    }
                }

                if (mustBeUnlocked && !PlayerPrefs.HasKey(Unlocking.GetUnlockNameFull(playerControlMario.type)))
                {
                    isUnlocked = false;
                }

                gameObject_star.SetActive(isUnlocked);
            }
            else
            {
                gameObject_coin.SetActive(true);
                gameObject_star.SetActive(false);

                int p = Prices.GetPrice(playerControlMario.type);
                text_coin.text = p.ToString();
            }
        }
    }

    //----------------------------------------------------------

    public void OnClick_Character()
    {
        // A visible coin means the player is not bought yet.
        if (gameObject_coin.activeInHierarchy)
        {
            GameFlowService.instance.OpenUnlockDialogPlayer(this.playerControlMario.type);
        }
        else if (playerControlMario.type > GameFlowService.instance.GetLastUnlockedPlayerType())
        {
            Game.Punch(gameObject_locked);
        }
        else
        {
            PlayerInterface.instance.SetPlayer(playerControlMario.type);

            var access_ChoosePlayer = PlayerInterface.instance.choosePlayerDialog.GetComponent<Access_ChoosePlayer>();

            // Highlights this card at once, without waiting for another Refresh.
            image_fond.color = color_selected;
            access_ChoosePlayer.OpenDetailPage(this);

            // The detail-level state is refreshed only when it is the active process.
            StateDetailLevel process = Process.GetProcess<StateDetailLevel>();
            if (process != null)
            {
                process.Refresh();

            }
        }
    }

    //----------------------------------------------------------

    public void Set(PlayerControlMario playerControlMario)
    {
        this.playerControlMario = playerControlMario;
    }

    //----------------------------------------------------------

    public void SetAnimate(float time, bool selected)
    {
        image_fond.raycastTarget = false;
        gameObject_coin.SetActive(false);
        gameObject_star.SetActive(false);

        var color = image_player.color;
        // Alpha is capped by time, so calling with a falling time fades the card out. The selected
        // card hides its icon and name at once but keeps its background.
        color.a = selected ? 0f : Mathf.Min(time, color.a);
        image_player.color = color;

        color = text_name.color;
        color.a = selected ? 0f : Mathf.Min(time, color.a);
        text_name.color = color;

        color = image_fond.color;
        color.a = Mathf.Min(time, color.a);
        image_fond.color = color;

        // Models on the cards that were not chosen are hidden.
        if (!selected && gameObject_model3D != null)
        {
            gameObject_model3D.SetActive(false);

        }

        if (selected)
        {
            PlayAnim(gameObject_model3D, "Run");

            var access_ChoosePlayer = PlayerInterface.instance.choosePlayerDialog.GetComponent<Access_ChoosePlayer>();
            // The chosen card's score block jumps to the dialog's target spot.
            gameObject_score.transform.position = access_ChoosePlayer.destScore.position;
            gameObject_locked.SetActive(false);
        }
        else
        {
            gameObject_score.SetActive(false);
            gameObject_locked.SetActive(false);
        }
    }

    //----------------------------------------------------------

    public void Set(Access_ChoosePlayer access_ChoosePlayer)
    {
        this.access_ChoosePlayer = access_ChoosePlayer;
    }

    //----------------------------------------------------------

    public PLAYER_TYPE GetPlayerType()
    {
        return playerControlMario.type;
    }

    #region MONOBEHAVIOUR_METHODS

    void Update()
    {
        if (gameObject_model3D != null)
        {
            // Models with no Animator on the root slowly sway around y = 90 degrees, plus or minus
            // 45. At 0.2 rad/s, one full swing takes about 31 seconds.
            if (gameObject_model3D.GetComponent<Animator>() == null)
            {
                var rotation = Quaternion.Euler(0f, 90f + 45f * Mathf.Sin(Time.time * 0.2f), 0f);
                gameObject_model3D.transform.localRotation = rotation;
            }
        }
    }

    #endregion
}
