/*
 * Records either one change to a space (who made it, when, the subject, the action, the property
 * and the value) or a free-text comment. Factory methods stamp each update with the signed-in user
 * and the current UTC time. SetNewUpdateInPage places an update in the space's paged history at
 * the slot given by RemoteUpdatesCount. If the page's own counter disagrees, it first pads the
 * page with counter marker updates. UserMessage renders an update as one rich-text line: either a
 * sentence built from its fields or the stored comment in color.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.PrimalRoutines;
using Humanizer;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Updates
{
	[Serializable]
	public class Update : IComparable<Update>, IEquatable<Update>
	{
		/// <summary>
		/// Milliseconds since the Unix epoch in UTC; CompareTo and Equals look at this field alone.
		/// </summary>
		public long TimeStamp; //UseLong

		public string UserDisplayedName; //Owner<@display_name>:

		public string UserId; //Owner<@display_name>:

		public TypeOfUpdate TypeOfUpdate;
		
		public UpdatesContentType SubjectContentType; //Update that

		public ActionType ActionType; //Modified

		public string SubjectWelveNixResourceId; //the LE <id>

		public string SubjectMelveNexContentId;

		public string SubjectId => SubjectWelveNixResourceId;

		public string SubjectName;

		public string SubjectParentId; //from ,to are values that can be inside these pointers

		public string Property; //like the position
		
		public string Value; //value
		
		/// <summary>
		/// Shared by all updates: the private constructor copies its current value into
		/// IsCompleted, so a change affects every update the factory methods build afterward.
		/// </summary>
		public static bool IsCompletedStatic = false;

		public bool IsCompleted = true;

		[JsonIgnore] public bool updateIsProcessed = true;

		[JsonIgnore] public bool UpdateIsDirty;

		/// <summary>
		/// Used by every factory method. It takes the identity of the signed-in user, stamps the
		/// time and marks the update dirty. The caller's object initializer then sets the names,
		/// property and value.
		/// </summary>
		private Update(UpdatesContentType subjectContentType, ActionType actionType, string subjectId)
		{
			UserDisplayedName = PrimalAppState.SignedUserData.DisplayedName;
			UserId = PrimalAppState.SignedUserData.UserSpaceID;
			IsCompleted = IsCompletedStatic;
			
			TimeStamp =
				new DateTimeOffset(DateTime.UtcNow)
					.ToUnixTimeMilliseconds(); //Time of Edition

			SubjectContentType = subjectContentType;
			ActionType = actionType;
			SubjectWelveNixResourceId = subjectId;
			
			UpdateIsDirty = true;
		}

		/// <summary>
		/// Constructor for Comments and other contents without meta-data
		/// </summary>
		/// <param name="message"></param>
		public Update(string message)
		{
			TimeStamp =
				new DateTimeOffset(DateTime.UtcNow)
					.ToUnixTimeMilliseconds(); //Time of Edition

			UserDisplayedName = PrimalAppState.SignedUserData.DisplayedName;
			
			UserId = PrimalAppState.SignedUserData.UserSpaceID;

			// Passes through the private setter into _message, so UserMessage shows this text
			// instead of a sentence from Translate.
			UserMessage = message;
			UpdateIsDirty = true;
			
		}
		/// <summary>
		/// Constructor for Counter Values
		/// </summary>
		/// <param name="typeOfUpdate"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public Update(TypeOfUpdate typeOfUpdate)
		{
			TimeStamp =
				new DateTimeOffset(DateTime.UtcNow)
					.ToUnixTimeMilliseconds(); //Time of Edition

			UserDisplayedName = PrimalAppState.SignedUserData.DisplayedName;

			UserId = PrimalAppState.SignedUserData.UserSpaceID;

			// Only the two counter marker kinds are accepted; Normal and any other value throw, so
			// these markers carry no subject or action.
			switch (typeOfUpdate)
			{
				case TypeOfUpdate.Normal:
					throw new ArgumentOutOfRangeException(nameof(typeOfUpdate), typeOfUpdate,
						"This constructor is not for normal updates use the other one");
				case TypeOfUpdate.GlobalCounterLessThanPage:
				case TypeOfUpdate.GlobalCounterGreaterThanPage:
					TypeOfUpdate = typeOfUpdate;
					UpdateIsDirty = true;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(typeOfUpdate), typeOfUpdate, null);
			}
		}

		/// <summary>
		/// Verbs used by Translate; an ActionType without an entry here makes Translate throw
		/// KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<ActionType, string> ActionDictionary = new()
		{
			{ ActionType.Modify, "modified" },
			{ ActionType.Add, "added" },
			{ ActionType.Delete, "deleted" }
		};

		/// <summary>
		/// Used when reading JSON. Ignored fields keep their defaults, so a loaded update has
		/// UpdateIsDirty false, while the other constructors set it to true.
		/// </summary>
		[JsonConstructor]
		public Update()
		{
		}

		/// <summary>
		/// Builds the update and places it in the space's pages at once. The non-obsolete Create
		/// methods only return the update and leave placing it to SetNewUpdateInPage.
		/// </summary>
		[Obsolete]
		public static void CreateAndSetPageForState(MelveNexSpace melveNexSpace, UpdatesContentType subjectContentType, ActionType actionType, string subjectId, string property,
			string value, string subjectParentId = null, string subjectName = null)
		{
			var newUpdate = new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = subjectName,
				Property = property,
				Value = value
			};
			SetNewUpdateInPage(melveNexSpace.SpaceUpdatesManager, newUpdate);
		}
		
		/// <summary>
		/// Builds a state change update; entryName becomes SubjectName.
		/// </summary>
		public static Update CreateUpdateForState(UpdatesContentType subjectContentType, ActionType actionType, string subjectId, string property, string value, string subjectParentId = null, string entryName = null)
		{
			return  new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = entryName,
				Property = property,
				Value = value
			};
		}

		/// <summary>
		/// Unlike CreateUpdateForState, this requires the parent id and makes the value optional.
		/// </summary>
		public static Update CreateUpdateForBlocks(UpdatesContentType subjectContentType, ActionType actionType,
			string subjectId, string subjectParentId, string property, string value = null, string entryName = null)
		{
			return new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = entryName,
				Property = property,
				Value = value
			};
		}

		[Obsolete]
		public static void CreateAndSetPageForAnnotations(MelveNexSpace melveNexSpace, UpdatesContentType subjectContentType, ActionType actionType,
			string subjectId, string subjectParentId = null, string subjectName = null)
		{
			var newUpdate = new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = subjectName
			};
			SetNewUpdateInPage(melveNexSpace.SpaceUpdatesManager, newUpdate);
		}

		
		/// <summary>
		/// Annotation updates carry no property or value, so Translate ends the sentence after the
		/// subject name.
		/// </summary>
		public static Update CreateUpdateForAnnotations(UpdatesContentType subjectContentType, ActionType actionType, string subjectId, string subjectParentId = null, string subjectName = null)
		{
			return new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = subjectName,
			};
		}
		
		[Obsolete]
		public static void CreateAndSetPageForBlocks(MelveNexSpace melveNexSpace, UpdatesContentType subjectContentType, ActionType actionType,
			string subjectId, string subjectParentId, string subjectName = null)
		{
			var newUpdate = new Update(subjectContentType, actionType, subjectId)
			{
				SubjectParentId = subjectParentId,
				SubjectName = subjectName
			};
			SetNewUpdateInPage(melveNexSpace.SpaceUpdatesManager, newUpdate);
		}
		
		public static void SetNewUpdateInPage(SpaceUpdatesManager spaceUpdatesManager, Update update)
		{
			// The slot comes from RemoteUpdatesCount, which this method does not change. With
			// NPages at 10, a count of 537 gives page 0 (537 / 50 = 10, and 10 % 10 = 0) and entry
			// 37.
			var (pageIndex, pageOffset) = SpaceUpdatesManager.GetPageAndEntry(spaceUpdatesManager.RemoteUpdatesCount);
			
			var updatesPage = spaceUpdatesManager.UpdatesPagesArray[pageIndex];
			pageOffset = SyncGlobalCounterWithPage(updatesPage, pageOffset);
			updatesPage.Add(update, pageOffset);
			
			spaceUpdatesManager.SpaceUpdatesAreDirty = true;//Mark space as dirty, the updates are stored in the space file
		}
		
		/// <summary>
		/// Reconciles the page's RemoteCounter with the slot about to be written. If the slot is
		/// below the counter, one GlobalCounterLessThanPage marker goes at the slot before it,
		/// unless the slot is 0. If the slot is above the counter, markers go at every offset from
		/// the counter up to the slot. For example, RemoteCounter 3 and offset 5 put markers at
		/// offsets 3, 4 and 5, and then the real update is added at 5. The offset is returned
		/// unchanged.
		/// </summary>
		private static int SyncGlobalCounterWithPage(UpdatesPage updatesPage, int pageOffset)
		{
			//Ugly procedure to sync cell values with counter values
			int remoteAndLocalCounterDiff = pageOffset - updatesPage.RemoteCounter;
			if (remoteAndLocalCounterDiff < 0) //Global Counter Decreases
			{
				int counterLessThanPageOffset = pageOffset - 1;
				if (counterLessThanPageOffset >= 0)
				{
					updatesPage.Add(new Update(TypeOfUpdate.GlobalCounterLessThanPage),
						counterLessThanPageOffset);
				}
			}
			else if(remoteAndLocalCounterDiff > 0)//Global Counter Increases Skipping a number of operations
			{
				for (int i = 0; i < remoteAndLocalCounterDiff + 1; i++)
				{
					updatesPage.Add(new Update(TypeOfUpdate.GlobalCounterGreaterThanPage),
						updatesPage.RemoteCounter + i);
				}
			}
			return pageOffset;
		}

		/// <summary>
		/// Comparing other's timestamp with this one makes an ascending sort put newer updates
		/// first; a null other counts as smaller.
		/// </summary>
		public int CompareTo(Update other)
		{
			if (ReferenceEquals(this, other))
				return 0;

			if (other is null)
				return 1;

			return other.TimeStamp.CompareTo(TimeStamp);
		}

		/// <summary>
		/// Two updates are equal when their millisecond timestamps match, whatever their content.
		/// </summary>
		public bool Equals(Update x)
		{
			if (x == null)
				return false;

			return x.TimeStamp == TimeStamp;
		}

		public string HumanizeTimeStamp()
		{
			return AppMetaUtils.HumanizeTimeStamp(TimeStamp);
		}

		[JsonIgnore]
		public string UserMessage
		{
			get
			{
				// Comment updates, which have _message set, are wrapped in a color tag, and all
				// others are built by Translate. Line breaks are then removed, and text longer
				// than 500 characters is cut, giving at most 503 characters with the ellipsis.
				string message = _message == null ? Translate() : DecorateMessage();
				message = message.Replace("\r", "");
				message = message.Replace("\n", "");

				if (message.Length > 500)
				{
					message = message.Substring(0, 500);
					message += "...";
				}

				return message;
			}
			private set { _message = value; }
		}

		/// <summary>
		/// Take a null user, Modify, a State subject named Door, Property Position and Value 5.
		/// This gives "Someone modified  &lt;color=…&gt;Door&lt;/color&gt; position to 5." The
		/// double space appears because State adds no noun, and an empty Value drops the "to" part.
		/// </summary>
		private string Translate()
		{

			// Humanizer turns the display name into spaced words before it is bolded; a null name
			// becomes Someone.
			string userString = UserDisplayedName == null ? "Someone" : $"<b>{UserDisplayedName.Humanize()}</b>";
			userString += " ";

			string action = ActionDictionary[ActionType];
			string subject = $"<color={PrimalAppState.WelveNixColors.GreenHex}>{SubjectName}</color>";
			string what = SubjectContentType switch
			{
				UpdatesContentType.State => "",
				UpdatesContentType.AnnotationBlock => "block",
				_ => SubjectContentType.Humanize(LetterCasing.LowerCase)
			};

			string whatBuilder = $"{what} {subject} {Property?.Humanize(LetterCasing.LowerCase)}";
			string changes = string.IsNullOrEmpty(Value)? "": $"to {Value}.";
			
			string actionString = $"{action} {whatBuilder} {changes}";

			return userString + actionString;
		}

		[JsonIgnore] private string _message;

		private string DecorateMessage()
		{
			string message = $"<color=#E0AB4CFF>{_message}</color>";

			return message;
		}
	}
}
