/*
 * Shows chapter thumbnails in a horizontally draggable strip, scales each one by its distance from
 * the screen centre, and reports the thumbnail near the centre as the selected chapter through the
 * callback given to Initialize. While the pointer is held, Update moves the content by the mouse
 * delta, kept within bounds that are computed one frame after Start. On release it takes the
 * selected thumbnail's position as a target and eases toward it. Initialize must run before Start,
 * because Start already reports the saved chapter through the callback without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using SimpleJSON;

public class ChapterScroll : MonoBehaviour, IPointerDownHandler
{
    public Canvas canvas;
    public RectTransform content;
    public RectTransform[] thumbnails;
    public HorizontalLayoutGroup thumbnailLayout;
    public Button btnAct1;
    public Button btnAct2;
    public Button btnAct3;
    private OnChapterSelected m_callback;
    private int m_currentChapter;
    private float m_maxDistanceFromSelect;
    private float m_minDistance;
    private float m_maxDistance;
    private bool m_down;
    private Vector2 m_middle = Vector2.zero;
    private float m_selectedScale = 1f;
    private float m_unselectedScale = 0.9f;
    private Vector3 m_lastPosition = Vector3.zero;
    private Vector2 m_targetPosition = Vector2.zero;

    // Use this for initialization
    void Start()
    {
        CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
        // Ratio of actual canvas pixels to the scaler's reference width; e.g. a 1920-pixel canvas
        // with a 960 reference gives 2, so half of a 200-wide thumbnail becomes 200 pixels.
        float sizeScale = canvas.pixelRect.width / canvasScaler.referenceResolution.x;

        float maxDistance = thumbnails[0].rect.width * sizeScale * 0.5f;
        // Distance from centre beyond which a thumbnail is fully shrunk and can no longer be
        // selected: half a scaled thumbnail plus two layout spacings, e.g. 400 + 2 × 20 = 440.
        m_maxDistanceFromSelect = maxDistance + thumbnailLayout.spacing * 2f;

        m_middle.x = canvas.pixelRect.width * 0.5f;
        m_middle.y = canvas.pixelRect.height * 0.5f;

        m_targetPosition = content.anchoredPosition;

        // Model chapters are 1-based while thumbnail indices are 0-based.
        UpdateChapter(Model.Instance.GetCurrentChapter() - 1);

        StartCoroutine(CalculateBounds());
    }

    //NOT NICE
    private IEnumerator CalculateBounds()
    {
        // Waits so the layout pass has sized the content before its width is read; until then both
        // bounds are zero and a drag is clamped to x = 0.
        yield return new WaitForEndOfFrame();
        CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
        float sizeScale = canvas.pixelRect.width / scaler.referenceResolution.x;
        float distance = thumbnails[0].rect.width * sizeScale * 0.5f;

        float contentWidth = content.rect.width;
        m_maxDistance = -distance; //distance of first thumbnail
        // Content x may range from minus half a thumbnail down to half a thumbnail minus the
        // content width; e.g. half-width 200 and content width 1000 give bounds −200 and −800.
        m_minDistance = -distance + distance * 2f - content.rect.width; //position of last thumbnail = distance, minus contentWidth

        m_targetPosition = GetDesiredPosition();
        Vector2 position = content.anchoredPosition;
        position.x = m_targetPosition.x;
        content.anchoredPosition = position;
    }

    public void Initialize(OnChapterSelected _callback)
    {
        m_callback = _callback;
    }

    public void UpdateThumbnailSprites()
    {
        foreach (RectTransform rt in thumbnails)
        {
            rt.GetComponent<ChapterThumbnail>().UpdateThumbnail();
        }
    }


    // Update is called once per frame
    void Update()
    {
        if(m_down && !Input.GetMouseButton(0))
        {
            m_down = false;
            // On release the strip snaps to whichever chapter UpdateThumbnails selected during the
            // drag.
            m_targetPosition = GetDesiredPosition();
        }


        if (m_down)
        {
            Vector3 delta = Input.mousePosition - m_lastPosition;
            m_lastPosition = Input.mousePosition;

            Vector2 position = content.anchoredPosition;
            position.x += delta.x;

            content.anchoredPosition = ClampPosition(position);

            UpdateThumbnails();
            return;
        }
        //if not do animation

        Vector2 newPosition = content.anchoredPosition;
        Vector2 distance = m_targetPosition - newPosition;

        // Each frame closes 5 × deltaTime of the remaining gap, about 8% at 60 frames per second,
        // so motion slows near the target and does not overshoot while 5 × deltaTime stays below
        // 1.
        newPosition.x += distance.x * 5f * Time.deltaTime;
        content.anchoredPosition = newPosition;

        UpdateThumbnails();
    }

    private Vector2 ClampPosition(Vector2 _position)
    {
        if(_position.x > m_maxDistance)
        {
            _position.x = m_maxDistance;
        }

        if(_position.x < m_minDistance)
        {
            _position.x = m_minDistance;
        }

        return _position;
    }

    private Vector2 GetDesiredPosition()
    {
        // Content x is set to the negated x of the chosen thumbnail within content, and the
        // current y is kept.
        RectTransform thumbnail = thumbnails[m_currentChapter];
        Vector2 position = content.anchoredPosition;
        position.x = -thumbnail.anchoredPosition.x;
        return position;
    }

    private void UpdateThumbnails()
    {
        for (int i = 0; i < thumbnails.Length; ++i)
        {
            RectTransform thumbnail = thumbnails[i];

            float centerDistance = thumbnail.position.x - m_middle.x;
            float distanceMultiplier = Mathf.Abs(centerDistance / m_maxDistanceFromSelect);

            distanceMultiplier = Mathf.Min(distanceMultiplier, 1f);
            // Scale falls linearly from 1 at the centre to 0.9 at m_maxDistanceFromSelect or
            // beyond; e.g. 220 of 440 gives a multiplier of 0.5 and a scale of 0.95.
            float scale = m_selectedScale - (m_selectedScale - m_unselectedScale) * distanceMultiplier;

            Vector3 scaleVector = thumbnail.localScale;
            scaleVector.x = scale;
            scaleVector.y = scale;
            scaleVector.z = scale;

            thumbnail.localScale = scaleVector;

            //update callback
            if(distanceMultiplier < 1f)
            {
                if(m_currentChapter != i)
                {
                    UpdateChapter(i);
                }
            }
        }
    }

    private void UpdateChapter(int _chapter)
    {
        m_currentChapter = _chapter;

        m_callback(m_currentChapter);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_down = true;
        // Seeding the last position makes the first dragged frame's delta start from the press
        // point rather than from a stale position.
        m_lastPosition = Input.mousePosition;
    }
}
