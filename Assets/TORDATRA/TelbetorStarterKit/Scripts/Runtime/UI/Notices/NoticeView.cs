/*
 * Shows queued notices one at a time. EnqueueNotice starts a job at once only when nothing is
 * showing; otherwise the job waits until the showing notice calls NotifyNoticeEnded, which shows
 * the next one. When that call finds the queue empty, it force-hides every notice still in the
 * active list, last added first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class NoticeView : View {
	private struct NoticeJob {
		public Notice notice;
		public string text;
	}

	private bool _isShowingNotice;
	private Queue<NoticeJob> _queuedNotices = new Queue<NoticeJob>();
	private List<Notice> _activeNotices = new List<Notice>();

	public void EnqueueNotice(string text, Notice notice) {
		NoticeJob job = new NoticeJob{ notice = notice, text = text };
		_queuedNotices.Enqueue(job);

		if (!_isShowingNotice) {
			ProcessNotice();
		}
	}

	/// <summary> Shows the next queued notice, if any. </summary>
	private bool ProcessNotice() {
		if (_queuedNotices.Count == 0) {
			return false;
		}

		_isShowingNotice = true;

		NoticeJob job = _queuedNotices.Dequeue();
		_activeNotices.Add(job.notice);
		job.notice.Show(job.text);

		return true;
	}

	/// <summary>
	/// Returns true only when another queued notice was started.
	/// </summary>
	public bool NotifyNoticeEnded() {
		_isShowingNotice = false;
		bool processed = ProcessNotice();

		if (!processed) {
			for (int i = _activeNotices.Count - 1; i >= 0; i--) {
				_activeNotices[i].ForceHide();
			}
		}

		return processed;
	}

	public void SetNoticeInactive(Notice notice) {
		_activeNotices.Remove(notice);
	}
}
