/*
 * Builds a modal form for reporting a problem: when it happened (date and time pickers), a
 * category, up to three attached pictures and three text fields. The send button is enabled only
 * once a category is chosen and both starred texts are non-empty. Picked pictures are hashed so
 * the same picture cannot be added twice, kept in a dictionary and shown in a horizontal row, and
 * tapping one removes it. On send, the form, the navigation stack, the picture bytes and any
 * caller-supplied optional data go into a ReportProblemRequest sent through SharedAppUI.Core; a
 * GenericResponse closes the page and an exception shows an alert.
 */
using SharedCore;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Time;
using SharedResources.Images;
using SharedResources.Resources;
using SharedResources.Styles;
using SharedUI.Controls;
using SharedUI.Controls.Buttons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedUI.Pages
{
	public class ReportProblemPage : AbstractRenritoModalPage
	{
		/// <summary>
		/// A single recognizer is shared by every attached picture, and its handler uses the sender
		/// to tell which picture was tapped.
		/// </summary>
		private readonly TapGestureRecognizer imageTapRecognizer;
		private readonly StackLayout selectedImagesLayout;
		private readonly Controls.CustomDatePicker datePicker;
		private readonly Controls.CustomTimePicker timePicker;
		private readonly Picker categoryPicker;
		private readonly Button addImage;
		private readonly Label removeImageInstruction;
		private readonly Controls.CustomEditor wantedToDoEntry;
		private readonly Controls.CustomEditor whatHappendEntry;
		private readonly Button sendProblemReport;
		private readonly Controls.CustomEditor additionalInformationEntry;
		/// <summary>
		/// Keyed by ImageHolder.Id, a hash of the picture bytes, so the same bytes picked twice map
		/// to the same key. Its entries mirror the Image children of selectedImagesLayout, and the
		/// two are added to and removed from together.
		/// </summary>
		private readonly Dictionary<string, ImageHolder> selectedImages = new Dictionary<string, ImageHolder>();
		/// <summary>
		/// Optional delegate read at send time; when it is null or returns null, no optional data
		/// is added to the report.
		/// </summary>
		private readonly Func<Dictionary<string, string>> GatherOptionalData;
		private readonly string DEBUG_TAG = "ReportProblemPage";

		public ReportProblemPage(Func<Dictionary<string, string>> gatherOptionalData = null) : base(enableNavigationBar: true)
		{
			PageTitle = "Rapportera ett problem";
			BackgroundImageSource = SharedImages.BackgroundImage;
			GatherOptionalData = gatherOptionalData;

			var content = SharedControls.GetStackLayout();
			content.Margin = SharedStyles.GetThickness16();
			content.HorizontalOptions = LayoutOptions.FillAndExpand;
			content.VerticalOptions = LayoutOptions.FillAndExpand;
			content.BackgroundColor = Color.Transparent;

			content.Children.Add(SharedControls.GetLabel("Beskriv vad du har problem med", NamedSize.Large, 0));
			content.Children.Add(SharedControls.GetSpacerLarge());

			content.Children.Add(SharedControls.GetLabel("Vid vilken tid hade du problem?", NamedSize.Medium, 0));

			var datePickerLayout = new StackLayout();
			datePickerLayout.Orientation = StackOrientation.Horizontal;
			datePickerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

			// Date and time both default to the current local time from TimeManager and are sent
			// as separate fields.
			datePicker = new Controls.CustomDatePicker() { Date = TimeManager.GetTimeLocal(), HorizontalOptions = LayoutOptions.FillAndExpand };
			timePicker = new Controls.CustomTimePicker() { Time = TimeManager.GetTimeLocal().TimeOfDay, HorizontalOptions = LayoutOptions.FillAndExpand };

			datePickerLayout.Children.Add(datePicker);
			datePickerLayout.Children.Add(timePicker);
			content.Children.Add(datePickerLayout);

			content.Children.Add(SharedControls.GetSpacerMedium());

			content.Children.Add(SharedControls.GetLabel("Kategori *", NamedSize.Medium, 0));
			// SelectedIndex stays -1 until the user picks an item, which keeps the send button
			// disabled. The field is typed as Picker but holds a CustomPicker.
			categoryPicker = new Controls.CustomPicker()
			{
				ItemsSource = new List<string> { "Allmänt", "Registrering", "Inloggning", "Planering", "Besök", "Digitala nycklar", "QR-kodsläsning", "NFC-läsning" },
				BackgroundColor = SharedStyles.DirtyWhite,
			};
			categoryPicker.SelectedIndexChanged += InputChanged;
			categoryPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
			categoryPicker.Title = "Välj kategori";
			categoryPicker.BackgroundColor = Color.Transparent;
			content.Children.Add(categoryPicker);
			content.Children.Add(SharedControls.GetSpacerMedium());

			var selectImagesLabel = SharedControls.GetLabel("Bifogade bilder", NamedSize.Medium, 0);

			selectedImagesLayout = SharedControls.GetStackLayout();
			selectedImagesLayout.BackgroundColor = Color.Transparent;
			selectedImagesLayout.Orientation = StackOrientation.Horizontal;
			selectedImagesLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			selectedImagesLayout.Spacing = 8;
			// Adds and removals both go to the same handler, so the hint label and the add button
			// are recomputed from the child count after every change.
			selectedImagesLayout.ChildAdded += SelectedImagesLayout_ChildChanged;
			selectedImagesLayout.ChildRemoved += SelectedImagesLayout_ChildChanged;
			content.Children.Add(selectedImagesLayout);
			removeImageInstruction = SharedControls.GetLabel("Klicka på en bild för att ta bort den", NamedSize.Small, 0);
			removeImageInstruction.IsVisible = false;
			content.Children.Add(removeImageInstruction);

			content.Children.Add(SharedControls.GetSpacerMedium());

			addImage = new RenritoButton()
			{ 
				Text = "Lägg till bild...",
				TextColor = SharedStyles.PrimaryTextColorLight,
				BackgroundColor = SharedStyles.RenritoBlue,
			};
			addImage.Clicked += AddImage_Clicked;

			content.Children.Add(selectImagesLabel);
			content.Children.Add(addImage);
			content.Children.Add(SharedControls.GetSpacerMedium());

			content.Children.Add(SharedControls.GetLabel("Vad ville du göra? *", NamedSize.Medium, 0));
			wantedToDoEntry = new Controls.CustomEditor() 
			{ 
				Text = string.Empty,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = SharedStyles.DirtyWhite,
			};
			wantedToDoEntry.AutoSize = EditorAutoSizeOption.TextChanges;
			wantedToDoEntry.TextChanged += InputChanged;
			content.Children.Add(SharedControls.GetFrame(wantedToDoEntry));

			content.Children.Add(SharedControls.GetSpacerMedium());

			content.Children.Add(SharedControls.GetLabel("Vad hände? *", NamedSize.Medium, 0));
			whatHappendEntry = new Controls.CustomEditor() 
			{ 
				Text = string.Empty,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = SharedStyles.DirtyWhite,
			};
			whatHappendEntry.AutoSize = EditorAutoSizeOption.TextChanges;
			whatHappendEntry.TextChanged += InputChanged;
			content.Children.Add(SharedControls.GetFrame(whatHappendEntry));

			content.Children.Add(SharedControls.GetSpacerMedium());

			content.Children.Add(SharedControls.GetLabel("Övrig information", NamedSize.Medium, 0));
			additionalInformationEntry = new Controls.CustomEditor() 
			{ 
				Text = string.Empty,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = SharedStyles.DirtyWhite,
			};
			additionalInformationEntry.AutoSize = EditorAutoSizeOption.TextChanges;
			additionalInformationEntry.TextChanged += InputChanged;
			content.Children.Add(SharedControls.GetFrame(additionalInformationEntry));
			content.Children.Add(SharedControls.GetSpacerMedium());

			var bottomLayout = SharedControls.GetStackLayout();
			bottomLayout.Orientation = StackOrientation.Vertical;
			bottomLayout.VerticalOptions = LayoutOptions.End;
			bottomLayout.BackgroundColor = Color.Transparent;
			bottomLayout.Padding = SharedStyles.GetThickness16();
			bottomLayout.Children.Add(SharedControls.GetLabel("* Detta måste fyllas i", NamedSize.Medium, 0));
			// Starts disabled because no category is chosen and both required texts start empty;
			// InputChanged enables it later.
			sendProblemReport = new RenritoButton() { Text = "Skicka...", BackgroundColor = SharedStyles.DirtyWhite, IsEnabled = false, BorderColor = SharedStyles.JackBlack87, BorderWidth = 1 };
			sendProblemReport.Clicked += SendProblemReport_Clicked;
			bottomLayout.Children.Add(sendProblemReport);


			TopLayout.BackgroundColor = Color.Transparent;
			// The send area is a sibling of the ScrollView rather than part of it, so it does not
			// scroll with the form.
			TopLayout.Children.Add(new ScrollView() { Content = content });
			TopLayout.Children.Add(bottomLayout);

			imageTapRecognizer = new TapGestureRecognizer();
			imageTapRecognizer.Tapped += ImageTapRecognizer_Tapped;

			Content = TopLayout;
		}

		/// <summary>
		/// Runs on category changes and on text changes in all three editors, but only the category
		/// and the two starred texts decide the result. Example: category index 2, "Vad ville du
		/// göra?" = "x", "Vad hände?" = "y" enables the blue button; clearing either text disables
		/// it again and restores the bordered look.
		/// </summary>
		private void InputChanged(object sender, EventArgs e)
		{
			if (categoryPicker.SelectedIndex >= 0 && whatHappendEntry.Text.Length > 0 && wantedToDoEntry.Text.Length > 0)
			{
				sendProblemReport.IsEnabled = true;
				sendProblemReport.BackgroundColor = SharedStyles.RenritoBlue;
				sendProblemReport.TextColor = SharedStyles.DirtyWhite;
				sendProblemReport.BorderColor = SharedStyles.JackBlack87;
				sendProblemReport.BorderWidth = 0;
			}
			else
			{
				sendProblemReport.IsEnabled = false;
				sendProblemReport.BackgroundColor = SharedStyles.DirtyWhite;           
				sendProblemReport.TextColor = SharedStyles.PrimaryTextColor;
				sendProblemReport.BorderColor = SharedStyles.JackBlack87;
				sendProblemReport.BorderWidth = 1;
			}
		}

		/// <summary>
		/// Example: adding a third picture makes the count 3, which hides the add button; removing
		/// one drops it to 2 and shows the button again. Hiding the button is what holds the
		/// three-picture limit, because AddImage_Clicked does not check the count.
		/// </summary>
		private void SelectedImagesLayout_ChildChanged(object sender, ElementEventArgs e)
		{
			if(selectedImagesLayout.Children.Count > 0)
			{
				removeImageInstruction.IsVisible = true;
			}
			else
			{
				removeImageInstruction.IsVisible = false;
			}

			// Limit images to max 3
			if(selectedImagesLayout.Children.Count >= 3)
			{
				addImage.IsVisible = false;
			}
			else
			{
				addImage.IsVisible = true;
			}
		}

		/// <summary>
		/// Removes the tapped Image from the row and then drops the dictionary entry whose holder
		/// owns that same Image instance, which keeps the two collections in step.
		/// </summary>
		private void ImageTapRecognizer_Tapped(object sender, EventArgs e)
		{
			if (sender is Image image)
			{
				selectedImagesLayout.Children.Remove(image);
				selectedImages.Remove(selectedImages.First(x => x.Value.Image == image).Key);
			}
		}

		private async void AddImage_Clicked(object sender, EventArgs e)
		{
			// SelectScreenshot yields null when picking is unsupported or the user cancels, and
			// then nothing is added.
			if (await SelectScreenshot() is ImageHolder imageHolder)	
			{
				// Duplicates are detected by content hash, so the same picture picked again is
				// rejected even though a new ImageHolder was created.
				if(!selectedImages.ContainsKey(imageHolder.Id))
				{
					selectedImages.Add(imageHolder.Id, imageHolder);
					// The shared tap recognizer is attached before the Image joins the row, so the
					// picture can be removed as soon as it shows.
					imageHolder.Image.GestureRecognizers.Add(imageTapRecognizer);
					selectedImagesLayout.Children.Add(imageHolder.Image);
				}
				else
				{
					await DisplayAlert("Välj bild", "Den här bilden är redan vald.", SharedResource.ButtonOk);
				}
			}
		}

		private async void SendProblemReport_Clicked(object sender, EventArgs e)
		{
			// Holds any caught exception so the finally block can hide the progress indicator and
			// show the failure alert only when sending failed.
			Exception exception = null;

			try 
			{
				await SharedAppUI.Current.NavigationService.ShowProgress(SharedResource.TextSendingClientMessage);

				ReportProblemRequest problemReport = new ReportProblemRequest();
				problemReport.ProblemDate = datePicker.Date;
				problemReport.ProblemTime = timePicker.Time;
				// A missing selection becomes an empty string instead of null.
				problemReport.Category = categoryPicker.SelectedItem as string ?? string.Empty;
				problemReport.WantedToDo = wantedToDoEntry.Text;
				problemReport.ThisHappened = whatHappendEntry.Text;
				problemReport.AdditionalInformation = additionalInformationEntry.Text;
				problemReport.NavigationStack = SharedAppUI.Current.NavigationService.CollectNavigationStack();
				// Only the raw bytes are sent, one entry per selected picture.
				problemReport.Screenshots.AddRange(selectedImages.Select((kv) => kv.Value.Data));

				// The delegate runs now, so its values reflect the app's state when the user
				// presses send.
				var optionalData = GatherOptionalData?.Invoke();

				if(optionalData != null)
				{
					foreach (var kvp in optionalData)
					{
						problemReport.OptionalData.Add(kvp.Key, kvp.Value);
					}
				}

				// Progress is hidden and the page closed only when the result is a
				// GenericResponse.
				if (await SharedAppUI.Core.ProcessRequest<ReportProblemRequest, GenericResponse>(problemReport) is GenericResponse response)
				{
					await SharedAppUI.Current.NavigationService.HideProgress();
					// The page may have been shown modally or pushed, so the matching pop call is
					// chosen by checking the modal stack.
					if (SharedAppUI.Current.NavigationService.ModalStack.Contains(this))
						await SharedAppUI.Current.NavigationService.PopModalAsync();
					else
						await SharedAppUI.Current.NavigationService.PopPage(this);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(DEBUG_TAG, "Unknown Exception when sending problem report", ex);
				exception = ex;
			}
			finally
			{
				if (exception != null)
				{
					await SharedAppUI.Current.NavigationService.HideProgress(false);
					await DisplayAlert(string.Empty, "Det gick inte att skicka. vänligen försök igen senare.", SharedResource.ButtonOk);
				}
			}
		}

		/// <summary>
		/// Returns null after showing an alert when photo picking is unsupported or permission is
		/// denied, and returns null silently when the user cancels the picker.
		/// </summary>
		private async Task<ImageHolder> SelectScreenshot()
		{
			await Plugin.Media.CrossMedia.Current.Initialize();

			if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
			{
				await DisplayAlert("Pick photo", "Pick photo was not supported or permission was denied.", SharedResource.ButtonOk);
				return null;
			}

			// Requests a medium-size photo without metadata at compression quality 92.
			var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
			{
				PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
				SaveMetaData = false,
				CompressionQuality = 92
			});

			if (file == null)
			{
				return null;
			}

			// Copies the rotated image stream into memory to get a byte array; both streams are
			// disposed once the holder is built.
			using (var stream = file.GetStreamWithImageRotatedForExternalStorage())
			{
				using (var memoryStream = new System.IO.MemoryStream())
				{
					await stream.CopyToAsync(memoryStream);
					return new ImageHolder(memoryStream.ToArray());
				}
			}
		}

		/// <summary>
		/// No resources are held, so there is nothing to release.
		/// </summary>
		public override void CleanUpPage()
		{
		}

		public override Task InitializePage()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Bundles a picture's bytes, an id derived from those bytes, and a 128-unit-high preview
		/// Image for the row.
		/// </summary>
		private class ImageHolder
		{
			public ImageHolder(byte[] imageData)
			{
				using (var hashService = new SHA256CryptoServiceProvider()) 
				{ 
					// A SHA-256 digest is 32 bytes, so the Base64 id is always 44 characters long,
					// and identical bytes always produce the same id.
					Id = Convert.ToBase64String(hashService.ComputeHash(imageData));
				}

				Data = imageData;

				var image = new Image();
				image.HeightRequest = 128;
				// The factory opens a new MemoryStream over the same array each time it is called,
				// so the image can be loaded again without an already-consumed stream.
				image.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageData));

				Image = image;
			}

			public string Id { get; private set; }
			public Image Image { get; private set; }
			public byte[] Data { get; private set; }
		}
	}
}
