/*
 * Tracks the progress of one load and keeps a static registry of loads that are still running. A
 * token joins the registry when it is built, unless countForGlobalState is false, and leaves it in
 * Complete. Tokens with a unit target start a loop that moves loadingPercentage toward the done
 * share of completionUnits. Callers raise completionUnits and finally await Complete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data.RemoteContent;
using UnityEngine;

namespace MelveNex.Core.Data
{
	[System.Serializable]
	public class LoadingToken
	{
		public static readonly List<LoadingToken> CurrentLoadingTokens=new ();
		
		public string name;

		public LoadingType loadingType;

		private int _targetCompletionUnits;
		public float completionUnits;
		public float loadingPercentage;

		public bool isLoading = true;

		private LoadingToken(bool countForGlobalState = true)
		{
			if (countForGlobalState)
			{
				CurrentLoadingTokens.Add(this);
			}
		}
		public LoadingToken(string name, bool countForGlobalState = true) : this(countForGlobalState)
		{
			this.name = name;
			this.loadingType = LoadingType.Undefined;
		}

		public LoadingToken(string name, int targetCompletionUnits, bool countForGlobalState = true) : this(countForGlobalState)
		{
			this.name = name;
			this._targetCompletionUnits = targetCompletionUnits;
			this.loadingType = LoadingType.Defined;
			InterpolatePercentage();
		}

		/// <summary>
		/// Sets one unit for each data address of the space and stores this token back on the
		/// metadata.
		/// </summary>
		public LoadingToken(SpaceMetaData metaData) : this($"Loading Space {metaData.AvailableProjectItem.Name}", metaData.Addresses.DataAddresses.Count)
		{
			metaData.loadingToken = this;
		}
		
		private async Task InterpolatePercentage()
		{
			while (isLoading)
			{
				// With 0 target units there is nothing to load, so the target is treated as full.
				int targetLoadingPercentage = _targetCompletionUnits > 0 ? (int) ((completionUnits / _targetCompletionUnits) * 100f) : 100;
				// The step grows with the gap. Going from 0 toward 50, t is 0.5 and gives 25; on
				// the next pass t is 0.25 and gives 31.25.
				float t = Mathf.Abs(loadingPercentage - targetLoadingPercentage) / 100f;
				loadingPercentage = Mathf.Lerp(loadingPercentage, targetLoadingPercentage, t);
				await Task.Yield();
			}
		}

		public async Task Complete()
		{
			// Defined tokens wait until the shown percentage reaches 95 or two seconds pass, so
			// the displayed value can catch up before the loop stops.
			if (loadingType == LoadingType.Defined)
			{
				Task timeOutTask = Task.Delay(2000);
				while (loadingPercentage < 95f && !timeOutTask.IsCompleted)
				{
					await Task.Yield();
				}
			}

			isLoading = false;

			if (CurrentLoadingTokens.Contains(this))
			{
				CurrentLoadingTokens.Remove(this);
			}
		}
	}
}
