/*
 * Holds a fill level for a measuring cup and shows it by picking the sprite at that index in
 * levels, so level 0 is empty and the top level is levels.Length - 1.
 */
using UnityEngine;

public class PuzzleC2A1Cup : MonoBehaviour {
    public Sprite[] levels;

    private int m_currentLevel;
    private int m_maxLevel;
    private SpriteRenderer m_renderer;

	// Use this for initialization
    private void Awake() {
		m_renderer = GetComponent<SpriteRenderer>();
	    m_maxLevel = levels.Length - 1;
	}

    public int GetAmount() {
        return m_currentLevel;
    }

    /// <summary>
    /// Indexes levels directly, so _amount must be within 0..levels.Length - 1.
    /// </summary>
    public void SetAmount(int _amount) {
        m_currentLevel = _amount;
        m_renderer.sprite = levels[m_currentLevel];
    }


    public void Empty() {
        SetAmount(0);
    }

    /// <summary>
    /// Clamps to the top level and returns the excess. For example, with 4 sprites (top level 3), a
    /// level of 2 plus 5 becomes 3 and returns 4.
    /// </summary>
    public int AddAmount(int _amount) {
        int overflow = 0;

        m_currentLevel += _amount;
        if (m_currentLevel > m_maxLevel) {
            overflow = (m_currentLevel - m_maxLevel);
            m_currentLevel = m_maxLevel;
        }

        SetAmount(m_currentLevel);

        return overflow;
    }
}
