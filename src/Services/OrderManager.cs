/*
 * Keeps an in-memory list of order items and persists it as JSON in a local file. Items without an
 * order id are the pending cart, and items with one belong to a placed order. The constructor
 * starts loading the saved list without waiting for it, and the loaded list replaces the one in
 * use when loading finishes. Save and load take a shared async lock so that their file accesses
 * never overlap, while the add, remove and query methods work on the list without it. SetOrderId
 * turns the pending items into items of a placed order.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Nito.AsyncEx;
using Renrador.Mobile.Core.Helpers;
using Renrador.Mobile.Core.Model;
using Renrador.Mobile.Core.Services.Interfaces;
using Renrador.Mobile.Core.Swagger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Services
{
	public class OrderManager : IOrderManager
	{
		private const string OrderManagerStateFilename = "ordermanagerstate.json";
		private readonly AsyncLock _mutex = new AsyncLock();
		private readonly IMvxJsonConverter _mvxJsonConverter;
		private readonly IMvxTrace _mvxTrace;
		private readonly IServerDataHolder _serverDataHolder;

		public OrderManager(IMvxJsonConverter mvxJsonConverter, IMvxTrace mvxTrace, IServerDataHolder serverDataHolder)
		{
			_mvxJsonConverter = mvxJsonConverter;
			_mvxTrace = mvxTrace;
			_serverDataHolder = serverDataHolder;
			OrderItems = new List<OrderItemModel>();
			Init();
		}

		/// <summary>
		/// Runs without being awaited, because a constructor cannot await, so the constructor
		/// returns before loading ends; the load catches and traces its own errors.
		/// </summary>
		private async void Init()
		{
			await LoadOrderManagerStateAsync();
		}

		private List<OrderItemModel> OrderItems { get; set; }

		/// <summary>
		/// Searches only pending items. When QuantitySet is 1, it returns the item holding this
		/// file or null. Otherwise it prefers the item already holding the file, then the first
		/// item of the product that still has room: with QuantitySet 4, an item holding 3 files
		/// qualifies and one holding 4 does not.
		/// </summary>
		public OrderItemModel GetCurrentOrderItem(ProductViewModel productViewModel, IFileInfo fileInfo)
		{
			var orderItems = GetOrderItems();
			if (productViewModel.QuantitySet == 1)
				return orderItems.FirstOrDefault(w => w.Product.Id == productViewModel.Id && w.Files.Any(a => a.FileInfo.FileId == fileInfo.FileId));

			var result = orderItems.FirstOrDefault(w => w.Product.Id == productViewModel.Id && w.Files.Any(a => a.FileInfo.FileId == fileInfo.FileId));
			if (result != null)
				return result;

			// The room check reads the stored item's Product.QuantitySet, not the view model's.
			return orderItems.FirstOrDefault(w => w.Product.Id == productViewModel.Id && w.Files.Count < w.Product.QuantitySet);
		}

		/// <summary>
		/// Flattens the files of every pending item of this product, keeping duplicates.
		/// </summary>
		public List<IFileInfo> GetSelectedFilesForProduct(ProductViewModel productViewModel)
		{
			IEnumerable<IFileInfo> fileInfos =
				GetOrderItems(null)
					.Where(w => w.Product.Id == productViewModel.Id)
					.SelectMany(s => s.Files.Select(ss => ss.FileInfo));

			return fileInfos.ToList();
		}

		public async Task SaveOrderManagerStateAsync()
		{
			// Serializes before taking the lock, so the snapshot reflects the list at call time.
			string serialized = _mvxJsonConverter.SerializeObject(OrderItems);
			try
			{
				using (await _mutex.LockAsync())
				{
					await FileSystemHelper.SaveAllTextAsync(OrderManagerStateFilename, serialized);
				}
			}
			catch (Exception exception)
			{
				_mvxTrace.Trace(MvxTraceLevel.Error, nameof(LoadOrderManagerStateAsync), exception.Message, exception);
			}
		}

		public async Task LoadOrderManagerStateAsync()
		{
			string jsonString = null;
			try
			{
				using (await _mutex.LockAsync())
				{
					try
					{
						if (await FileSystemHelper.IsFileExistsAsync(OrderManagerStateFilename))
						{
							jsonString = await FileSystemHelper.ReadAllTextAsync(OrderManagerStateFilename);
						}
					}
					catch (Exception exception)
					{
						_mvxTrace.Trace(MvxTraceLevel.Error, "LoadOrderManagerStateAsync1", exception.Message, exception);
					}
				}

				// A missing or empty file, or a failed read, leaves the current list unchanged.
				if (string.IsNullOrEmpty(jsonString))
					return;

				OrderItems = _mvxJsonConverter.DeserializeObject<List<OrderItemModel>>(jsonString);
			}
			catch (Exception exception)
			{
				_mvxTrace.Trace(MvxTraceLevel.Error, "LoadOrderManagerStateAsync2", exception.Message, exception);
			}
		}

		/// <summary>
		/// A null orderId matches only pending items, not every item.
		/// </summary>
		public List<OrderItemModel> GetOrderItems(int? orderId = null)
		{
			return OrderItems.Where(w => w.OrderId == orderId).ToList();
		}

		public bool AnyOrderItems(int? orderId = null)
		{
			return OrderItems.Where(w => w.OrderId == orderId).Any();
		}

		public void AddOrderItem(OrderItemModel orderItemModel)
		{
			OrderItems.Add(orderItemModel);
		}

		public void RemoveOrderItem(OrderItemModel orderItemModel)
		{
			OrderItems.Remove(orderItemModel);
		}

		public void RemoveOrderItems(Predicate<OrderItemModel> match)
		{
			OrderItems.RemoveAll(match);
		}

		public void ClearOrderItems(int? orderId = null)
		{
			OrderItems.RemoveAll(r => r.OrderId == orderId);
		}

		/// <summary>
		/// Marks every pending item as part of the given order.
		/// </summary>
		public void SetOrderId(int orderId)
		{
			// Binds the items not yet under an order id; those of earlier orders keep theirs.
			foreach (var orderItem in OrderItems.Where(w => w.OrderId == null))
				orderItem.OrderId = orderId;
		}
	}
}
