/*
 * Runs a flour-measuring puzzle. Each click handler reads and changes a single selection: the
 * flour, the small cup or the medium cup. SelectType is the only place the selection changes, and
 * it also raises or lowers the held object and shows hint markers on valid targets. Cups are
 * filled from the flour, poured into each other and emptied in the sink. The bowl accepts only a
 * cup holding exactly the required amount, which completes the event; later bowl clicks give the
 * pancake mix. Start rebuilds the scene from saved Model state, and Update places cups taken from
 * the inventory.
 */
using UnityEngine;

public class PuzzleC2A1Cooking : MonoBehaviour {
    public ColliderClick recipeColliderClick;
    public GameObject recipe;

    public ColliderClick sink;
    public GameObject hintSink;

    public ColliderClick bowl;
    public Sprite spriteBowlFull;
    public GameObject hintBowl;

    public GameObject flour;
    public GameObject hintFlour;

    public PuzzleC2A1Cup cupSmall;
    public PuzzleC2A1Cup cupMedium;

    public GameObject hintSmall;
    public GameObject hintMedium;

    public PuzzleC2A1Movable movableFlour;
    public PuzzleC2A1Movable movableCupSmall;
    public PuzzleC2A1Movable movableCupMedium;

    /// <summary>
    /// Flour adds m_maxAmount to a cup, and the cup clamps it to its own top level. The bowl takes
    /// a cup only when it holds exactly m_requiredFlourAmount, so that amount has to be measured
    /// out by pouring between the cups and the sink.
    /// </summary>
    private int m_maxAmount = 5;
    private int m_requiredFlourAmount = 4;

    private PuzzleC2A1Cup m_selectedCup;

    /// <summary>
    /// Read from the Model in Start and set again by PuzzleComplete, so that the bowl changes to
    /// pickup mode during the same visit.
    /// </summary>
    private bool m_eventFlourComplete;

    private enum SelectedType {
        INVALID,
        CUP_SMALL,
        CUP_MEDIUM,
        FLOUR,
    }

    /// <summary>
    /// Changed only through SelectType, which keeps this in step with m_selectedObject. INVALID
    /// means nothing is held.
    /// </summary>
    private SelectedType m_selectedType;
    private PuzzleC2A1Movable m_selectedObject;

    // Use this for initialization
    void Start () {
        m_eventFlourComplete = Model.Instance.IsEventComplete(Events.EVENT_ID_C2A1_FLOUR);

        recipe.SetActive(Model.Instance.IsItemUsed("item_c2a1_recipe"));
        cupSmall.gameObject.SetActive(Model.Instance.IsItemUsed("item_c2a1_measuringcup_s"));
        cupMedium.gameObject.SetActive(Model.Instance.IsItemUsed("item_c2a1_measuringcup_m"));

        // The bowl is shown only while the pancake mix can still be obtained, and it gets the full
        // sprite if the flour was already measured on an earlier visit.
        if (Model.Instance.IsItemObtainable("item_c2a1_pancakemix")) {
            if (m_eventFlourComplete) {
                bowl.GetComponent<SpriteRenderer>().sprite = spriteBowlFull;
            }
        } else {
            bowl.gameObject.SetActive(false);
        }

        cupSmall.GetComponent<ColliderClick>().onClickCallback += OnSmallCupPressed;
        cupMedium.GetComponent<ColliderClick>().onClickCallback += OnMediumCupPressed;

        flour.GetComponent<ColliderClick>().onClickCallback += OnFlourPressed;

        recipeColliderClick.onClickCallback += OnRecipePressed;
        sink.onClickCallback += OnSinkPressed;
        bowl.onClickCallback += OnBowlPressed;
    }
	
    /// <summary>
    /// Clicking the flour a second time deselects it. Clicking it while a cup is held swaps the
    /// selection to the flour and does not fill that cup.
    /// </summary>
    private void OnFlourPressed() {
        if (m_selectedType == SelectedType.FLOUR) {
            SelectType(SelectedType.INVALID);
        } else {
            SelectType(SelectedType.FLOUR, movableFlour);
        }
    }
    private void OnSmallCupPressed() {
        Utils.Log("OnSmallCupPressed");
		if(m_selectedType == SelectedType.CUP_SMALL) {
			SelectType(SelectedType.INVALID);
		} else if (m_selectedType == SelectedType.FLOUR) {
			// AddAmount clamps to the cup's top level, so the sound plays only if the level really
			// changed. Filling an already full cup makes no sound.
			int before = cupSmall.GetAmount();
			cupSmall.AddAmount(m_maxAmount);
		    if (before != cupSmall.GetAmount())
		    {
		        SoundManager.Instance.PlayOneShot("audio/sfx_fill_measuring_cup", 1);
		    }

			SelectType(SelectedType.INVALID);
        } else if (m_selectedType == SelectedType.CUP_MEDIUM) {
			// Pours the medium cup into the small one, and the medium cup keeps whatever did not
			// fit. For example, if the small cup's top level is 3 and it is empty, pouring 5
			// leaves 3 in the small cup and 2 in the medium cup.
			int before = cupSmall.GetAmount();
            int overflow = cupSmall.AddAmount(cupMedium.GetAmount());
            cupMedium.SetAmount(overflow);
		    if (cupSmall.GetAmount() != before)
		    {
		        SoundManager.Instance.PlayOneShot("audio/sfx_fill_measuring_cup", 1);
		    }

			SelectType(SelectedType.INVALID);
        } else {
			// Reached when nothing is held, so the click just picks up this cup.
			SelectType(SelectedType.CUP_SMALL, movableCupSmall);
		}
    }

    private void OnMediumCupPressed() {
        Utils.Log("OnMediumCupPressed");
		if(m_selectedType == SelectedType.CUP_MEDIUM) {
			SelectType(SelectedType.INVALID);
		} else if (m_selectedType == SelectedType.FLOUR) {
			int before = cupMedium.GetAmount();
			cupMedium.AddAmount(m_maxAmount);
		    if (before != cupMedium.GetAmount())
		    {
		        SoundManager.Instance.PlayOneShot("audio/sfx_fill_measuring_cup", 1);
		    }

			SelectType(SelectedType.INVALID);
        } else if (m_selectedType == SelectedType.CUP_SMALL) {
			// Same pouring rule as the small cup, in the opposite direction: the small cup keeps
			// the overflow returned by cupMedium.AddAmount.
			int before = cupMedium.GetAmount();
            int overflow = cupMedium.AddAmount(cupSmall.GetAmount());
            cupSmall.SetAmount(overflow);
		    if (cupMedium.GetAmount() != before)
		    {
		        SoundManager.Instance.PlayOneShot("audio/sfx_fill_measuring_cup", 1);
		    }

			SelectType(SelectedType.INVALID);
        } else {
			SelectType(SelectedType.CUP_MEDIUM, movableCupMedium);
		}
    }

    private void SelectCup(PuzzleC2A1Cup _cup) {

    }

    private void OnRecipePressed() {
        Utils.Log("OnRecipePressed");
        // Only placing the recipe item from the inventory reveals the recipe. Clicks with any
        // other item or with nothing selected do nothing.
        if (Model.Instance.GetInventoryItemSelected() == "item_c2a1_recipe") {
            SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1);
            Model.Instance.UseSelectedInventoryItem();
            recipe.SetActive(true);
        }
    }

    /// <summary>
    /// Puts down the previously held object before the new one is picked up, so at most one movable
    /// is raised at a time. Passing no object, as with INVALID, just lowers the current one.
    /// </summary>
    private void SelectType(SelectedType _type, PuzzleC2A1Movable _object = null) {
        if (m_selectedObject != null) {
            m_selectedObject.PlaceDown();
        }

        m_selectedType = _type;
		m_selectedObject = _object;

        if (m_selectedObject != null) {
            m_selectedObject.PickUp();
        }

        // All hints are cleared first, then the switch shows only the targets the new selection
        // can act on. For INVALID no hints stay visible.
        hintBowl.SetActive(false);
        hintFlour.SetActive(false);
        hintMedium.SetActive(false);
        hintSmall.SetActive(false);
        hintSink.SetActive(false);

        switch (m_selectedType) {
            case SelectedType.FLOUR:
                hintSmall.SetActive(true);
                hintMedium.SetActive(true);
                break;
            case SelectedType.CUP_SMALL:
                hintMedium.SetActive(true);
                hintBowl.SetActive(true);
                hintSink.SetActive(true);
                break;
            case SelectedType.CUP_MEDIUM:
                hintSmall.SetActive(true);
                hintBowl.SetActive(true);
                hintSink.SetActive(true);
                break;
        }

    }

    private void OnSinkPressed() {
        Utils.Log("OnSinkPressed");
        // Only a held cup can be emptied. With flour or nothing held the click is ignored and the
        // selection stays as it is.
        if (m_selectedType == SelectedType.CUP_MEDIUM) {
            cupMedium.Empty();
            SoundManager.Instance.PlayOneShot("audio/sfx_pouring_into_sink", 1);
            SelectType(SelectedType.INVALID);
        } else if (m_selectedType == SelectedType.CUP_SMALL) {
            cupSmall.Empty();
            SoundManager.Instance.PlayOneShot("audio/sfx_pouring_into_sink", 1);
            SelectType(SelectedType.INVALID);
        }
    }

    private void OnBowlPressed() {
        Utils.Log("OnBowlPressed");

        // Once the flour event is done, the bowl acts as a pickup: it adds the mix to the
        // inventory and hides itself, and any held cup is ignored.
        if (m_eventFlourComplete) {
            Model.Instance.AddInventoryItem("item_c2a1_pancakemix");
            SoundManager.Instance.PlayOneShot("audio/sfx_itempickup", 1);
            bowl.gameObject.SetActive(false);
        } else {
            if (m_selectedType == SelectedType.CUP_MEDIUM) {
                // Only an exact match counts. A cup holding any other amount leaves the bowl
                // unchanged and stays held.
                if (cupMedium.GetAmount() == m_requiredFlourAmount) {
                    cupMedium.Empty();
                    PuzzleComplete();
                }
            } else if (m_selectedType == SelectedType.CUP_SMALL) {
                if (cupSmall.GetAmount() == m_requiredFlourAmount) {
                    cupSmall.Empty();
                    PuzzleComplete();
                }
            }
        }
    }

    private void PuzzleComplete() {
        // Records the event in the Model and also sets the local flag, so the next bowl click
        // gives the mix without reloading the scene. It finishes by clearing the selection, which
        // lowers the cup.
        bowl.GetComponent<SpriteRenderer>().sprite = spriteBowlFull;
        Model.Instance.EventComplete(Events.EVENT_ID_C2A1_FLOUR);
        m_eventFlourComplete = true;

        Level.Instance.PlayThoughtSpeech("dialogue_got_it");
        SoundManager.Instance.PlayOneShot("audio/sfx_fill_measuring_cup", 1);

        SelectType(SelectedType.INVALID);
    }

	// Update is called once per frame
	void Update () {
	    // A release of the left mouse button that is not over UI places a selected measuring-cup
	    // item into the scene. This check runs only while at least one of the two cups is still
	    // hidden.
	    if (Input.GetMouseButtonUp(0))
	    {
	        if (!cupSmall.gameObject.activeSelf || !cupMedium.gameObject.activeSelf)
	        {
	            if (!Utils.IsPointerOverUIObject())
	            {
                    if (Model.Instance.GetInventoryItemSelected() == "item_c2a1_measuringcup_s")
                    {
                        Model.Instance.UseSelectedInventoryItem();
                        cupSmall.gameObject.SetActive(true);
                        SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1);
                    }
                    else if (Model.Instance.GetInventoryItemSelected() == "item_c2a1_measuringcup_m")
                    {
                        Model.Instance.UseSelectedInventoryItem();
                        cupMedium.gameObject.SetActive(true);
                        SoundManager.Instance.PlayOneShot("audio/sfx_item_placed", 1);
                    }
                }
            }
        }
	}
}
