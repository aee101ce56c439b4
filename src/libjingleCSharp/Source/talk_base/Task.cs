using System;
using System.Collections.Generic;

namespace libjingleCSharp.Source.talk_base
{
	/// <summary>
	/// A step-wise job, run by its root task (the client) on the client's thread. Start moves it
	/// from INIT to START; each step calls ProcessStart (START) or ProcessResponse (RESPONSE).
	/// BLOCKED keeps the state and waits for Wake with the timeout still running; any other
	/// returned state is stored and restarts the timeout. DONE or ERROR end the task and call
	/// Destructor. When the timeout passes, OnTimeout gives the next state; if that ends the task,
	/// Timeout is raised first.
	/// </summary>
	public class Task
	{
		public enum TaskState
		{
			STATE_BLOCKED = -1,
			STATE_INIT = 0,
			STATE_START = 1,
			STATE_DONE = 2,
			STATE_ERROR = 3,
			STATE_RESPONSE = 4
		}

		protected TaskState state_ = TaskState.STATE_INIT;
		private readonly Task parent_;
		/// <summary>
		/// On the root only: the started tasks that have not ended.
		/// </summary>
		private readonly List<Task> running_ = new List<Task>();
		private bool blocked_;
		private int timeout_seconds_;
		private DateTime timeout_time_ = DateTime.MaxValue;

		public event EventHandler Timeout;

		public Task(Task parent)
		{
			parent_ = parent;
		}

		public TaskState GetState()
		{
			return state_;
		}

		public void Start()
		{
			if (state_ != TaskState.STATE_INIT || parent_ == null)
				return;
			state_ = TaskState.STATE_START;
			ResetTimeout();
			Root().running_.Add(this);
			Wake();
		}

		protected Task Root()
		{
			Task t = this;
			while (t.parent_ != null)
				t = t.parent_;
			return t;
		}

		protected void Wake()
		{
			blocked_ = false;
			Root().WakeTasks();
		}

		/// <summary>
		/// Called on the root when a task became runnable; the root schedules RunTasks.
		/// </summary>
		protected virtual void WakeTasks()
		{
		}

		protected void set_timeout_seconds(int seconds)
		{
			timeout_seconds_ = seconds;
			ResetTimeout();
		}

		private void ResetTimeout()
		{
			bool running = state_ != TaskState.STATE_INIT && !Ended();
			timeout_time_ = (timeout_seconds_ > 0 && running) ? DateTime.UtcNow.AddSeconds(timeout_seconds_) : DateTime.MaxValue;
		}

		private bool Ended()
		{
			return state_ == TaskState.STATE_DONE || state_ == TaskState.STATE_ERROR;
		}

		protected virtual TaskState ProcessStart()
		{
			return TaskState.STATE_DONE;
		}

		protected virtual TaskState ProcessResponse()
		{
			return TaskState.STATE_DONE;
		}

		protected virtual TaskState OnTimeout()
		{
			return TaskState.STATE_DONE;
		}

		public virtual void Destructor()
		{
		}

		/// <summary>
		/// Called once when the task ends, before Destructor.
		/// </summary>
		internal virtual void OnStopped()
		{
		}

		private void SetState(TaskState next)
		{
			state_ = next;
			blocked_ = false;
			ResetTimeout();
			if (!Ended())
				return;
			Root().running_.Remove(this);
			OnStopped();
			Destructor();
		}

		/// <summary>
		/// Root only: steps every runnable task until all are blocked or ended.
		/// </summary>
		protected void RunTasks()
		{
			for (bool stepped = true; stepped; )
			{
				stepped = false;
				foreach (Task t in running_.ToArray())
				{
					if (t.blocked_ || t.Ended())
						continue;
					TaskState next = t.state_ == TaskState.STATE_START ? t.ProcessStart() : t.ProcessResponse();
					if (next == TaskState.STATE_BLOCKED)
						t.blocked_ = true;
					else
						t.SetState(next);
					stepped = true;
				}
			}
		}

		/// <summary>
		/// Root only: handles every task whose timeout has passed.
		/// </summary>
		protected void CheckTimeouts()
		{
			DateTime now = DateTime.UtcNow;
			foreach (Task t in running_.ToArray())
			{
				if (t.Ended() || now < t.timeout_time_)
					continue;
				TaskState next = t.OnTimeout();
				if ((next == TaskState.STATE_DONE || next == TaskState.STATE_ERROR) && t.Timeout != null)
					t.Timeout(t, EventArgs.Empty);
				t.SetState(next);
			}
		}

		/// <summary>
		/// Root only: the earliest timeout of the running tasks, DateTime.MaxValue if none.
		/// </summary>
		protected DateTime NextTimeout()
		{
			DateTime next = DateTime.MaxValue;
			foreach (Task t in running_)
				if (t.timeout_time_ < next)
					next = t.timeout_time_;
			return next;
		}

		/// <summary>
		/// Root only: ends every running task with STATE_ERROR.
		/// </summary>
		protected void AbortTasks()
		{
			foreach (Task t in running_.ToArray())
				t.SetState(TaskState.STATE_ERROR);
		}
	}
}
