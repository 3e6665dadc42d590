/*
 * Runs a pooled floating label that shows either a credits or gold amount with its icon, or a
 * colored damage text. Init places it, enables only the children for its type and measures their
 * combined size. Each unpaused Update then drifts it in the chosen direction and clamps it inside
 * the playfield using that size. After FLYING_TEXT_TIMER seconds of unpaused time it hands itself
 * back to WaveController's pool. The FastAndHold behaviour moves it three times faster at first
 * and then holds it still.
 */
using UnityEngine;
using UnityEngine.UI;


public class FlyingTextObject : MonoBehaviour
{
    #region CONSTANTS

    /// <summary>
    /// Lifetime in seconds; paused frames do not count.
    /// </summary>
    private const float FLYING_TEXT_TIMER = 1.5f;
    /// <summary>
    /// Movement speed in world units per second.
    /// </summary>
    private const float FLYING_TEXT_SPEED = 35f;

    #endregion


    #region IMPLEMENTATION MEMBERS

    /// <summary>
    /// Summed preferred size of the active children, used by FixTextPosition to keep the whole
    /// label on screen.
    /// </summary>
    private float totalWidth;
    private float totalHeight;
    private GameObject goldImage;
    private GameObject creditsImage;
    private GameObject goldText;
    private GameObject damageText;

    private RectTransform rectGoldImage;
    private RectTransform rectCreditsImage;
    private RectTransform rectGoldText;
    private RectTransform rectDamageText;

    private float timer;
    private EFlyingTextBehaviour flyingTextBehaviour;
    private EFlyingTextDirection flyingTextDirection;

    #endregion


    #region UNITY FUNCTIONS

    public void Awake()
    {
        this.timer = FLYING_TEXT_TIMER;

        this.goldImage = GameUtils.GetChildGameObject(this.gameObject, "Gold", true);
        this.creditsImage = GameUtils.GetChildGameObject(this.gameObject, "Credits", true);
        this.goldText = GameUtils.GetChildGameObject(this.gameObject, "GoldText", true);
        this.damageText = GameUtils.GetChildGameObject(this.gameObject, "DamageText", true);
        this.rectGoldImage = this.goldImage.GetComponent<RectTransform>();
        this.rectCreditsImage = this.creditsImage.GetComponent<RectTransform>();
        this.rectGoldText = this.goldText.GetComponent<RectTransform>();
        this.rectDamageText = this.damageText.GetComponent<RectTransform>();
    }

    public void Init(FlyingTextInfo info, string message)
    {
        this.gameObject.transform.position = info.position;
        this.gameObject.transform.rotation = Quaternion.identity;

        // Pooled instances are reused, so the lifetime and the visible children are reset on each
        // Init.
        this.timer = FLYING_TEXT_TIMER;

        this.goldImage.SetActive(false);
        this.creditsImage.SetActive(false);
        this.goldText.SetActive(false);
        this.damageText.SetActive(false);

        this.flyingTextDirection = info.direction;
        this.flyingTextBehaviour = info.behaviour;

        // Credits and Gold share goldText for the amount and differ only in the icon shown.
        switch (info.type)
        {
            case EFlyingTextType.Credits:
                this.creditsImage.SetActive(true);
                this.goldText.SetActive(true);
                this.goldText.GetComponent<Text>().text = message;
                break;

            case EFlyingTextType.Gold:
                this.goldImage.SetActive(true);
                this.goldText.SetActive(true);
                this.goldText.GetComponent<Text>().text = message;
                break;

            case EFlyingTextType.Damage:
            // Damage, DamageBold, Heal and any other value all show the damage text, using the
            // color and font style from info.
            default:
                this.damageText.SetActive(true);
                Text damage = this.damageText.GetComponent<Text>();
                damage.text = message;
                damage.color = info.fontColor;
                damage.fontStyle = info.fontStyle;
                break;
        }

        // Measured after the children are toggled, because the sizes depend on which ones are
        // active.
        GetHeightAndWidth();
    }

    public void Update()
    {
        // While paused, the label neither moves nor ages.
        if (UnitySingleton<WaveController>.Instance.Paused)
        {
            return;
        }

        this.timer -= Time.deltaTime;

        MoveText();

        if (this.timer <= 0)
        {
            ClearObject();
        }
    }

    #endregion


    #region METHODS

    private void GetHeightAndWidth()
    {
        // Widths add as if the active pieces sit side by side; only the texts add height.
        // activeInHierarchy is false for every child while this object is itself inactive, which
        // leaves both totals at zero.
        this.totalWidth = 0;
        this.totalHeight = 0;

        if (this.creditsImage.activeInHierarchy)
        {
            this.totalWidth += LayoutUtility.GetPreferredWidth(this.rectCreditsImage);
        }

        if (this.goldImage.activeInHierarchy)
        {
            this.totalWidth += LayoutUtility.GetPreferredWidth(this.rectGoldImage);
        }

        if (this.goldText.activeInHierarchy)
        {
            this.totalWidth += LayoutUtility.GetPreferredWidth(this.rectGoldText);
            this.totalHeight += LayoutUtility.GetPreferredHeight(this.rectGoldText);
        }

        if (this.damageText.activeInHierarchy)
        {
            this.totalWidth += LayoutUtility.GetPreferredWidth(this.rectDamageText);
            this.totalHeight += LayoutUtility.GetPreferredHeight(this.rectDamageText);
        }
    }

    /// <summary>
    /// Shifts the label's center so its box, measured by totalWidth and totalHeight, stays 20 units
    /// inside the left and right edges and 10 inside the top and bottom; the result loses its z,
    /// since the Vector2 converts back with z = 0.
    /// </summary>
    private Vector3 FixTextPosition(Vector3 position)
    {
        Vector2 pos = position;

        if (UnitySingleton<PlayfieldController>.Instance.BottomLeft.x + 20 > pos.x - this.totalWidth / 2) // left wall
        {
            // For example, with BottomLeft.x 0, width 100 and x 40, the left edge at -10 falls
            // inside the 20 margin, so dif is 10 and x becomes 70, which puts the left edge at 20.
            float dif = UnitySingleton<PlayfieldController>.Instance.BottomLeft.x - (pos.x - this.totalWidth / 2);
            pos = new Vector2(pos.x + dif + 20, pos.y);
        }

        if (UnitySingleton<PlayfieldController>.Instance.TopRight.x - 20 < pos.x + this.totalWidth / 2) // right wall
        {
            float dif = (pos.x + this.totalWidth / 2) - UnitySingleton<PlayfieldController>.Instance.TopRight.x;
            pos = new Vector2(pos.x - dif - 20, pos.y);
        }

        if (UnitySingleton<PlayfieldController>.Instance.TopRight.y - 10 < pos.y + this.totalHeight / 2) // top wall
        {
            float dif = (pos.y + this.totalHeight / 2) - UnitySingleton<PlayfieldController>.Instance.TopRight.y;
            pos = new Vector2(pos.x, pos.y - dif - 10);
        }

        if (UnitySingleton<PlayfieldController>.Instance.BottomLeft.y + 10 > pos.y - this.totalHeight / 2)// bottom wall
        {
            float dif = UnitySingleton<PlayfieldController>.Instance.BottomLeft.y - (pos.y - this.totalHeight / 2);
            pos = new Vector2(pos.x, pos.y + dif + 10);
        }

        return pos;
    }

    private void MoveText()
    {
        float flyingTextSpeed = FlyingTextObject.FLYING_TEXT_SPEED;

        switch (this.flyingTextBehaviour)
        {
            case EFlyingTextBehaviour.Normal:
                break;
            case EFlyingTextBehaviour.FastAndHold:
                // For FastAndHold, while more than 1 s of the 1.5 s remains the label moves at 105
                // units per second, and then it stays put for the last second.
                if (this.timer > 1)
                {
                    flyingTextSpeed *= 3;
                }
                else
                {
                    return;
                }
                break;
        }

        Vector3 position = this.gameObject.transform.position;

        switch (this.flyingTextDirection)
        {
            case EFlyingTextDirection.Up:
                position.y += Time.deltaTime*flyingTextSpeed;
                break;
            case EFlyingTextDirection.Down:
                position.y += Time.deltaTime*flyingTextSpeed*-1;
                break;
            case EFlyingTextDirection.Right:
                position.x += Time.deltaTime*flyingTextSpeed;
                break;
            case EFlyingTextDirection.Left:
                position.x += Time.deltaTime*flyingTextSpeed*-1;
                break;
        }

        // Clamping every frame keeps the label against a wall instead of letting it drift past.
        this.gameObject.transform.position = FixTextPosition(position);
    }

    public void ClearObject()
    {
        UnitySingleton<WaveController>.Instance.PutFlyingTextInPool(this.gameObject);
    }

    #endregion


    #region HELPERS

    /// <summary>
    /// Damage, DamageBold and Heal are all handled by the damage branch in Init.
    /// </summary>
    public enum EFlyingTextType
    {
        Damage,
        DamageBold,
        Heal,
        Gold,
        Credits
    }

    public enum EFlyingTextDirection
    {
        Up,
        Down,
        Right,
        Left
    }

    public enum EFlyingTextBehaviour
    {
        Normal,
        FastAndHold
    }

    /// <summary>
    /// Passed by value to Init; fontColor and fontStyle are used only by the damage branch.
    /// </summary>
    public struct FlyingTextInfo
    {
        public Vector3 position;
        public Color fontColor;
        public EFlyingTextType type;
        public FontStyle fontStyle;
        public EFlyingTextBehaviour behaviour;
        public EFlyingTextDirection direction;
    }

    #endregion
}
