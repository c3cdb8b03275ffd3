/*
 * Counts live handles per registered type and forces a garbage collection when a type's count
 * passes an adaptive threshold. RegisterType must be called first; the 1-based number it returns
 * is the type that Add and Remove expect, turned back into an index with type - 1. After each
 * collection a counter raises its threshold by _deltaPercent. It then lowers it again step by
 * step, never below the initial value, while the count stays well under it.
 */
using System;
using System.Runtime;
using System.Threading;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

#region <nested class HandleCollector>

/// <summary>
/// ハンドルの種類ごとに割り当て数を記録し、必要に応じて GC を実行します。
/// </summary>
internal static class HandlePressureTracker
{
	#region フィールド

	/// <summary>
	/// 登録された種類ごとのカウンタ。
	/// </summary>
	private static HandlePressureTracker.HandleTypeCounter[] _counters;

	/// <summary>
	/// 登録された種類の数。
	/// </summary>
	private static int _typeCount = 0;

	/// <summary>
	/// 登録時のロック オブジェクト。
	/// </summary>
	private static object _syncRoot = new object();
	#endregion // フィールド


	#region メソッド, 派生メソッド, ユーザーメソッド

	/// <summary>
	/// 指定した種類のハンドルの割り当てを記録します。
	/// </summary>
	/// <param name="handle">ハンドル。</param>
	/// <param name="type">ハンドルの種類。</param>
    internal static IntPtr Add(IntPtr handle, int type) 
	{
		_counters[type - 1].Add();
		return handle;
	}


	[SecurityCritical]
	internal static SafeHandle Add(SafeHandle handle, int type)
	{ 
		_counters[type - 1].Add();
		return handle;
	}


	internal static int RegisterType(string typeName, int type, int initialThreshold) 
	{
		lock (_syncRoot) 
		{
			// Grows the array by ten slots; on the first call _counters is still null, which the
			// _typeCount == 0 test covers.
			if (_typeCount == 0 || _typeCount == _counters.Length)
			{
				HandlePressureTracker.HandleTypeCounter[] newTypes = new HandlePressureTracker.HandleTypeCounter[_typeCount + 10];
				if (_counters != null) Array.Copy(_counters, 0, newTypes, 0, _typeCount);
				_counters = newTypes;
			}
			_counters[_typeCount++] = new HandlePressureTracker.HandleTypeCounter(typeName, type, initialThreshold);
            return _typeCount;
		}
	}


    internal static IntPtr Remove(IntPtr handle, int type) 
	{
		_counters[type - 1].Remove();
	    return handle;			
	}


	[SecurityCritical]
	internal static SafeHandle Remove(SafeHandle handle, int type) 
	{
		_counters[type - 1].Remove();
		return handle;	
	}


	#endregion // メソッド, 派生メソッド, ユーザーメソッド

	private class HandleTypeCounter
	{
		#region フィールド
		
		internal readonly string _name;
		private int _initialThreshold;			// 現在記録されているハンドルの数
		private int _threshold;			// 予め決められた閾値
		private int _handleCount;			// 実際に現在割り当てられているハンドルの数
		private readonly int _deltaPercent;	// GCが実行されるハンドル数の最大値を計算する為の引数

		#endregion // フィールド
					
		#region メソッド, 派生メソッド, ユーザーメソッド

		internal HandleTypeCounter(string name, int cost, int initialThreshold) 
		{ 
			_name			= name;
			_initialThreshold	= initialThreshold;
			_threshold		= initialThreshold;
			// RegisterType passes its type argument here as cost, so cost 50 gives _deltaPercent
			// 50.
			_deltaPercent		= 100 - cost;
		}


		internal void Add() 
		{ 
			bool collect = false;

			lock (this) 
			{
				_handleCount++;				

				collect = ShouldCollect();
				if (!collect)
				{
					return;
				}
			}
			
			if (collect) 
			{
                GC.Collect();
				// 100 - _deltaPercent equals cost, so cost 50 sleeps 50 / 4 = 12 ms; the
				// collection runs outside the lock.
				int delay = (100 - _deltaPercent) / 4;
				System.Threading.Thread.Sleep(delay);
			}
		}


		internal bool ShouldCollect()
		{
			// Example with initialThreshold 10 and cost 50: the 11th handle exceeds 10, the
			// threshold becomes 11 + 11*50/100 = 16, and a collection is requested.
			if (_handleCount > _threshold)
			{
				_threshold = _handleCount + (_handleCount * _deltaPercent / 100);
				return true;
			}
			else 
			{ 
				// Next step down: 100*16/150 = 10, taken only if it is at least the initial 10 and
				// the count is below (int)(10*0.9f) = 9.
				int newThreshold = (100 * _threshold) / (100 + _deltaPercent);

				if (newThreshold >= _initialThreshold && _handleCount < (int)(newThreshold * 0.9f)) 
				{
					_threshold = newThreshold;
				}
				
				return false;
			}
		}


		internal void Remove()
		{ 
			lock (this)
			{
				_handleCount--;
				// Extra Remove calls stop at zero.
				_handleCount = Math.Max(0, _handleCount);
			}
		}
	
		#endregion // メソッド, 派生メソッド, ユーザーメソッド

	}
}

#endregion // <nested class HandleCollector>
