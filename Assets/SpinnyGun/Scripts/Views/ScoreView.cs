/*
 * Shows the running score and best score, subscribing to StatsManager.onScoreChanged with either
 * the plain or the formatted setter, chosen by whether _format is empty. The plain setter also
 * tints the score when it reaches a positive best score and shows whichever of score and best is
 * larger. MoveScore slides the score text toward a target in unscaled time and ResetScorePosition
 * puts it back; both use _textToMove, which only OnReset sets, so OnReset must run first. Short
 * text popups play through ShowBackflipText.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class ScoreView: View
{
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private Text _bestScoreText;
    private Text _textToMove;
    [SerializeField] private Color _bestScoreColor = Color.white;
    [SerializeField]
    private string _format;

    public string timerDisplay { get; private set; }
    
    [SerializeField]
    private Color[] _rankColors;
    /// <summary>
    /// Holds rank labels for four places.
    /// </summary>
    readonly string[] RANKS = new string[]{"1st", "2nd", "3rd", "4th"};

    private System.DateTime _timer;
    private Vector2 _initialPosition;
    private Color _initialColor;
    /// <summary>
    /// Unsubscription in OnDestroy must pick the same handler as OnInitialization, so _format must
    /// not change in between.
    /// </summary>
    private float _lastDisplayTime;

    [SerializeField] private RectTransform _backflipText;
    private Transform _player;
    private Coroutine _currentBackflipTextAnim;

	public override void OnInitialization ()
	{
        //We can be safe because StatsManager is guaranteed to be in Instance 0.
        //Without the static event we would need StatsManager.instance instead
        if(string.IsNullOrEmpty(_format))
        {
	        StatsManager.onScoreChanged += SetScore;
        }
        else
        {
	        StatsManager.onScoreChanged += SetScoreWithFormat;
        }

        _initialPosition = _scoreText.rectTransform.anchoredPosition;
        _initialColor = _scoreText.color;

        _player = GameObject.FindGameObjectWithTag("Player").transform;

    }

    private void RiderOnSpin()
    {
        // A popup already running is stopped so the new text restarts the full display time.
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }
        Text backflipText = _backflipText.GetComponent<Text>();
        backflipText.text = "Backflip X1!";
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }
    private void RiderOnRockDestroy()
    {
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }
        Text backflipText = _backflipText.GetComponent<Text>();
        backflipText.text = "Rock Strike!";
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }
    private void RiderOnRockBounce()
    {
        if (_currentBackflipTextAnim != null)
        {
            StopCoroutine(_currentBackflipTextAnim);
        }
        Text backflipText = _backflipText.GetComponent<Text>();
        backflipText.text = "Rock Bounce!";
        _currentBackflipTextAnim = StartCoroutine(ShowBackflipText());
    }

    /// <summary>
    /// t grows by 0.75 per second, so the text stays up for about 1.33 s before "StopText", then
    /// hides 0.5 s later.
    /// </summary>
    private IEnumerator ShowBackflipText()
    {
        var animator = _backflipText.GetComponent<Animator>();
        _backflipText.gameObject.SetActive(true);

        var t = 0f;
        while (t <= 1f)
        {
            yield return null;
            t += Time.deltaTime * .75f;
        }
        animator.SetTrigger("StopText");

        yield return new WaitForSeconds(.5f);
        _backflipText.gameObject.SetActive(false);
        _currentBackflipTextAnim = null;
    }


    private void OnDestroy()
    {
        if(string.IsNullOrEmpty(_format))
        {
            StatsManager.onScoreChanged -= SetScore;
        }
        else
        {
            StatsManager.onScoreChanged -= SetScoreWithFormat;
        }
    }

    private void SetScoreWithFormat(int score)
    {
        SetScore(score, _format);
    }

    public void SetScore(int score)
    {
        _scoreText.text = score.ToString();

        //New best score !
        int bestScore = SingletonMB<StatsManager>.instance.bestScore;

        // Example: best 50, score 50 gives the best-score colour; a best of 0 never does, so a
        // first game is not tinted.
        _scoreText.color = (score >= bestScore && bestScore > 0) ? _bestScoreColor : _initialColor;
        _bestScoreText.text = Mathf.Max(score, bestScore).ToString();
    }

    /// <summary>
    /// Only replaces the text; unlike the single-argument overload it leaves colour and best-score
    /// text unchanged.
    /// </summary>
    public void SetScore(int score, string format)
    {
        _scoreText.text = string.Format(format, score);
    }

    public IEnumerator MoveScore(float duration, Vector2 targetAnchoredPosition, bool isBestScore)
    {
        _textToMove.gameObject.SetActive(false);
        RectTransform scoreRt = _scoreText.rectTransform;
        // The target's y is shifted by this view's own anchored y, so the target is given in the
        // parent's space, not the score's.
        targetAnchoredPosition.y -= ((transform as RectTransform).anchoredPosition).y;
        
        var t = 0f;
        while (t <= duration)
        {
            scoreRt.anchoredPosition = Vector2.Lerp(_initialPosition, targetAnchoredPosition, t / duration);
            yield return null;
            // Unscaled time keeps the move running when Time.timeScale is 0; the final assignment
            // lands exactly on the target even if the last step overshot.
            t += Time.unscaledDeltaTime;
        }
        scoreRt.anchoredPosition = targetAnchoredPosition;

        //We'll need to reset the score position, apply the new color now
        if (isBestScore)
        {
            _scoreText.color = _bestScoreColor;
        }
    }

    /// <summary>
    /// Reverses MoveScore: original position and colour, and re-shows the text it hid.
    /// </summary>
    public void ResetScorePosition()
    {
        _scoreText.rectTransform.anchoredPosition = _initialPosition;
        _scoreText.color = _initialColor;
        _textToMove.gameObject.SetActive(true);
    }

    public void OnReset()
    {
        _bestScoreText.gameObject.SetActive(true);
        _textToMove = _bestScoreText;
    }
}
