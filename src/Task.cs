/*
 * Coroutine runner over IEnumerator. A Task made with true joins the global list that App steps
 * through UpdateAll every frame; one made with false is stepped by its owner's Update. Inside the
 * enumerator, null waits for the next step, a number waits that many milliseconds, and
 * Task.Call(e) runs e to its end before the caller goes on (in the same step). A callee hands a
 * message back with SetReturnMsg, read by the caller with GetReturnMsg after the call; each call
 * clears it. An exception ends the task and goes to ExceptionHandler, rethrown when it declines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Task
{
	// An exception in a task goes here; false rethrows it.
	public static Func<Exception, bool> ExceptionHandler;

	static List<Task> s_tasks = new List<Task>();
	// The task being stepped: Call, SetReturnMsg and RunSubTask act on it.
	static Task s_current;

	Stack<IEnumerator> _stack = new Stack<IEnumerator>();
	List<Task> _sub_tasks = new List<Task>();
	long _wait_until;
	// Counts Start/Stop, so a step ends when its task was restarted or stopped inside it.
	int _version;
	string _return_msg;

	// What Call hands to yield return.
	class CallInfo
	{
		public IEnumerator e;
	}

	public Task(bool is_global)
	{
		if (is_global)
		{
			s_tasks.Add(this);
		}
	}

	public void Start(IEnumerator e)
	{
		Stop();
		_stack.Push(e);
	}

	public void Stop()
	{
		++_version;
		_stack.Clear();
		_sub_tasks.Clear();
		_wait_until = 0;
		_return_msg = null;
	}

	internal bool IsRunning
	{
		get { return _stack.Count > 0 || _sub_tasks.Count > 0; }
	}

	// Called by the owner every frame.
	public void Update()
	{
		Step((long)(Time.time * 1000));
	}

	public static void UpdateAll(int now_ms)
	{
		// A step may create new tasks.
		Task[] arr = s_tasks.ToArray();
		for (int i = 0; i < arr.Length; i++)
		{
			arr[i].Step(now_ms);
		}
	}

	public static object Call(IEnumerator e)
	{
		if (s_current != null)
		{
			s_current._return_msg = null;
		}
		return new CallInfo() { e = e };
	}

	public static void SetReturnMsg(string msg)
	{
		if (s_current != null)
		{
			s_current._return_msg = msg;
		}
	}

	public static string GetReturnMsg()
	{
		return s_current != null ? s_current._return_msg : null;
	}

	// Runs beside the current task and stops with it.
	public static void RunSubTask(IEnumerator e)
	{
		Task t;
		if (s_current != null)
		{
			t = new Task(false);
			s_current._sub_tasks.Add(t);
		}
		else
		{
			t = new Task(true);
		}
		t.Start(e);
	}

	void Step(long now_ms)
	{
		Task last = s_current;
		s_current = this;
		try
		{
			StepMain(now_ms);

			Task[] subs = _sub_tasks.ToArray();
			for (int i = 0; i < subs.Length; i++)
			{
				subs[i].Step(now_ms);
				if (!subs[i].IsRunning)
				{
					_sub_tasks.Remove(subs[i]);
				}
			}
		}
		finally
		{
			s_current = last;
		}
	}

	void StepMain(long now_ms)
	{
		if (_stack.Count == 0 || now_ms < _wait_until)
		{
			return;
		}
		_wait_until = 0;

		int version = _version;
		while (_stack.Count > 0)
		{
			IEnumerator e = _stack.Peek();
			bool has_next;
			try
			{
				has_next = e.MoveNext();
			}
			catch (Exception ex)
			{
				Stop();
				if (ExceptionHandler == null || !ExceptionHandler(ex))
				{
					throw;
				}
				return;
			}

			// Restarted or stopped inside: the new enumerator runs from the next step.
			if (version != _version)
			{
				return;
			}

			if (!has_next)
			{
				_stack.Pop();
				continue;
			}

			object cur = e.Current;
			CallInfo call = cur as CallInfo;
			if (call != null)
			{
				_stack.Push(call.e);
				continue;
			}

			if (cur is int || cur is long || cur is float || cur is double)
			{
				_wait_until = now_ms + (long)Convert.ToDouble(cur);
			}
			// null or anything else: next step
			return;
		}
	}
}

// Named tasks stepped together; a finished one leaves the group.
public class TaskGroup
{
	List<string> _names = new List<string>();
	List<Task> _tasks = new List<Task>();

	// A name already in the group restarts its task.
	public void AddTask(string name, IEnumerator e)
	{
		int i = _names.IndexOf(name);
		if (i < 0)
		{
			i = _names.Count;
			_names.Add(name);
			_tasks.Add(new Task(false));
		}
		_tasks[i].Start(e);
	}

	public void Stop(string name)
	{
		int i = _names.IndexOf(name);
		if (i >= 0)
		{
			_tasks[i].Stop();
			_names.RemoveAt(i);
			_tasks.RemoveAt(i);
		}
	}

	public void Stop()
	{
		foreach (Task t in _tasks)
		{
			t.Stop();
		}
		_names.Clear();
		_tasks.Clear();
	}

	public void Update()
	{
		// A step may add or stop tasks.
		Task[] arr = _tasks.ToArray();
		for (int i = 0; i < arr.Length; i++)
		{
			arr[i].Update();
		}

		for (int i = _tasks.Count - 1; i >= 0; i--)
		{
			if (!_tasks[i].IsRunning)
			{
				_names.RemoveAt(i);
				_tasks.RemoveAt(i);
			}
		}
	}
}
