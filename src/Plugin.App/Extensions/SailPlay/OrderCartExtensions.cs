/*
 * Flattens order root items into SailPlay Product rows, giving each dish, modifier and compound
 * component its own row. GetProducts switches on item type and derives row ids from item ids.
 * GetCart drops deleted items, runs GetProducts and keys the rows by id. ParentPositionNum links
 * each modifier and component row back to the id of its parent.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Resto.Front.Api.Data.Orders;

#endregion

namespace Plugin.App.Extensions.SailPlay
{
	public static class OrderCartExtensions
	{
		/// <summary>
		/// ToDictionary throws ArgumentException if two rows share an Id. Derived ids are sums, so
		/// this can happen: modifier 5 on item 10 and modifier 10 on item 5 both give 15. The
		/// Product values copy every field except Id, which is kept only as the key.
		/// </summary>
		public static Dictionary<int, Product> GetCart(this IEnumerable<IOrderRootItem> orderRootItems)
		{
			return orderRootItems
				.Where(item => !item.Deleted)
				.GetProducts()
				.ToDictionary(item => item.Id, item => new Product
				{
					Sku = item.Sku,
					Quantity = item.Quantity,
					Price = item.Price,
					IsModifier = item.IsModifier,
					ParentPositionNum = item.ParentPositionNum
				});
		}

		public static IEnumerable<Product> GetProducts(this IEnumerable<IOrderRootItem> orderRootItems)
		{
			// ToArray at the end runs every lambda once at call time, so later enumerations see a
			// fixed snapshot instead of re-reading the order.
			return orderRootItems.SelectMany(item =>
			{
				var result = new List<Product>();
				switch (item)
				{
					// Adds a dish row plus one row per assigned modifier. A modifier's id is |item
					// id + modifier id|, so item 10 with modifier 5 gives 15, and its
					// ParentPositionNum is the dish's own id.
					case IOrderProductItem orderProductItem:
						result.Add(new Product
						{
							Id = orderProductItem.Id.ToInt32(),
							Sku = orderProductItem.Product?.Number,
							Quantity = orderProductItem.Amount,
							Price = orderProductItem.ResultSum
						});
						orderProductItem.AssignedModifiers?.ToList().ForEach(modifier =>
						{
							result.Add(new Product
							{
								Id = Math.Abs(orderProductItem.Id.ToInt32() + modifier.Id.ToInt32()),
								Sku = modifier.Product?.Number,
								Quantity = modifier.Amount,
								Price = modifier.ResultSum,
								IsModifier = true,
								ParentPositionNum = orderProductItem.Id.ToInt32()
							});
						});
						break;
					// Services carry no amount here, so quantity is fixed at 1 and the price is
					// the item's result sum.
					case IOrderServiceItem serviceItem:
						result.Add(
							new Product
							{
								Id = serviceItem.Id.ToInt32(),
								Sku = serviceItem.Service?.Number,
								Quantity = 1,
								Price = serviceItem.ResultSum
							});
						break;
					// Each non-null component becomes a non-modifier row with id |compound +
					// component| and parent |compound|. Both components take the compound's
					// Amount. A component's own modifiers point to that component's derived id,
					// while common modifiers point to the compound id.
					case IOrderCompoundItem orderCompoundItem:
						if (orderCompoundItem.PrimaryComponent != null)
						{
							result.Add(new Product
							{
								Id = Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.PrimaryComponent.Id.ToInt32()),
								Sku = orderCompoundItem.PrimaryComponent.Product?.Number,
								Quantity = orderCompoundItem.Amount,
								Price = orderCompoundItem.PrimaryComponent.ResultSum,
								IsModifier = false,
								ParentPositionNum = Math.Abs(orderCompoundItem.Id.ToInt32())
							});
							orderCompoundItem.PrimaryComponent.Modifiers?.ToList().ForEach(modifier =>
							{
								result.Add(new Product
								{
									Id = Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
									Sku = modifier.Product?.Number,
									Quantity = modifier.Amount,
									Price = modifier.ResultSum,
									IsModifier = true,
									ParentPositionNum = Math.Abs(orderCompoundItem.Id.ToInt32()
										+ orderCompoundItem.PrimaryComponent.Id.ToInt32())
								});
							});
						}

						if (orderCompoundItem.SecondaryComponent != null)
						{
							result.Add(new Product
							{
								Id = Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.SecondaryComponent.Id.ToInt32()),
								Sku = orderCompoundItem.SecondaryComponent.Product?.Number,
								Quantity = orderCompoundItem.Amount,
								Price = orderCompoundItem.SecondaryComponent.ResultSum,
								IsModifier = false,
								ParentPositionNum = Math.Abs(orderCompoundItem.Id.ToInt32())
							});
							orderCompoundItem.SecondaryComponent.Modifiers?.ToList().ForEach(modifier =>
							{
								result.Add(new Product
								{
									Id = Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
									Sku = modifier.Product?.Number,
									Quantity = modifier.Amount,
									Price = modifier.ResultSum,
									IsModifier = true,
									ParentPositionNum = Math.Abs(orderCompoundItem.Id.ToInt32()
										+ orderCompoundItem.SecondaryComponent.Id.ToInt32())
								});
							});
						}
						orderCompoundItem.CommonModifiers?.ToList().ForEach(modifier =>
						{
							result.Add(new Product
							{
								Id = Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
								Sku = modifier.Product?.Number,
								Quantity = modifier.Amount,
								Price = modifier.ResultSum,
								IsModifier = true,
								ParentPositionNum = Math.Abs(orderCompoundItem.Id.ToInt32())
							});
						});
						break;
				}
				// Item types that match no case contribute an empty list and so drop out of the
				// result.
				return result;
			}).ToArray();
		}
	}
}
