// Stand-in for Google Mobile Ads (GoogleMobileAds.Api; ad service, plain stand-in): loads finish on the next frame
// (an empty ad unit id fails), Show plays at once; each step prints one "ads:" line.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		/// <summary>
		/// Carries no width or height here, unlike the SDK's AdSize, which holds the banner's
		/// dimensions.
		/// </summary>
		public static readonly AdSize Banner = new AdSize();
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class Reward : EventArgs
	{
		public string Type;
		public double Amount;
	}

	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
			Console.WriteLine("ads: initialized " + appId);
		}
	}

	// Runs a load's result on the next frame, from a hidden object kept across scenes.
	internal class AdRunner : MonoBehaviour
	{
		static AdRunner runner;

		public static void NextFrame(Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("AdRunner");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<AdRunner>();
			}
			runner.StartCoroutine(Later(action));
		}

		static IEnumerator Later(Action action)
		{
			yield return null;
			action();
		}
	}

	// Shared load logic: a later load or Destroy cancels a pending one, and a destroyed ad loads no more.
	public abstract class Ad
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		protected bool loaded;
		int loads;
		bool destroyed;

		protected abstract string Kind { get; }

		protected void Load(string adUnitId)
		{
			int n = ++loads;
			loaded = false;
			if (destroyed) return;
			AdRunner.NextFrame(() =>
			{
				if (n != loads) return;
				if (string.IsNullOrEmpty(adUnitId))
				{
					Console.WriteLine("ads: " + Kind + " failed to load");
					if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
					return;
				}
				loaded = true;
				Console.WriteLine("ads: " + Kind + " loaded");
				if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded; }

		public void Destroy()
		{
			loads++;
			loaded = false;
			destroyed = true;
		}

		protected void Opened()
		{
			loaded = false;
			Console.WriteLine("ads: " + Kind + " shown");
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
		}

		protected void Closed()
		{
			Console.WriteLine("ads: " + Kind + " closed");
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
	}

	public class BannerView : Ad
	{
		readonly string adUnitId;
		protected override string Kind { get { return "banner"; } }

		/// <summary>
		/// Size and position are ignored here, while the SDK uses them to size and place the
		/// banner.
		/// </summary>
		public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { Load(adUnitId); }
		public void Show() { Console.WriteLine("ads: banner shown"); }
		public void Hide() { Console.WriteLine("ads: banner hidden"); }
	}

	public class InterstitialAd : Ad
	{
		readonly string adUnitId;
		protected override string Kind { get { return "interstitial"; } }

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { Load(adUnitId); }

		public void Show()
		{
			if (!loaded) return;
			Opened();
			// Opening and closing fire back to back here, while the SDK closes only when the user
			// dismisses the ad.
			Closed();
		}
	}

	public class RewardBasedVideoAd : Ad
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		protected override string Kind { get { return "rewarded video"; } }

		public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }

		public void Show()
		{
			if (!loaded) return;
			Opened();
			Console.WriteLine("ads: rewarded video started");
			if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
			// A fixed type and amount here, while the SDK reports the reward set for the ad unit.
			Reward r = new Reward { Type = "reward", Amount = 1 };
			Console.WriteLine("ads: rewarded video rewarded " + r.Type + " " + r.Amount);
			if (OnAdRewarded != null) OnAdRewarded(this, r);
			Closed();
		}
	}
}
