/*
 * Holds values stamped with level time and drops those older than the history length on each Add.
 */
using System.Collections.Generic;
using UnityEngine;

sealed class TimeBasedValueBuffer<T> where T : new()
{
	readonly float historyLength;

	readonly List<Moment> buffer = new List<Moment>();

	public TimeBasedValueBuffer(float historyInSeconds)
	{
		this.historyLength = historyInSeconds;
	}

	public void Add(T value)
	{
		buffer.Add(new Moment(Time.timeSinceLevelLoad, value));

		float historyCutoff = Time.timeSinceLevelLoad - historyLength;

		// Pruning happens only here, so with no recent Add the oldest entry can be older than the
		// window.
		buffer.RemoveAll(evt => evt.Time < historyCutoff);
	}

	public T HistoricalValue {
		// The oldest retained value, or a fresh new T() when the buffer is empty.
		get { return buffer.Count > 0 ? buffer[0].Value : new T(); }
	}

	struct Moment
	{
		public readonly float Time;
		public readonly T Value;

		public Moment(float time, T value)
		{
			this.Time = time;
			this.Value = value;
		}
	}
}
