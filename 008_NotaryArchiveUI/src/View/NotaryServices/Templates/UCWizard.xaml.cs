/*
 * Builds an input form from the wizard view model's fields and writes the entered values back into
 * the cached PDF. Init makes one caption label and one or more input controls per field, lays them
 * out in a two-column grid, and keeps the controls in uiFields in the same order as WizFieldsP.
 * FromUIFieldsToWizFields reads the controls back by that position, so Init must run before any
 * update. The update button then embeds the fields into Cache.PdfDocument and calls the
 * UpdatePdfView callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices.Templates
{
	/// <summary>
	/// Interaction logic for UCWizard.xaml
	/// </summary>
	public partial class UCWizard : UserControl
	{
		private ILogs _log;
		private IBL _bl;
		private IPdf _pdf;
		private WizardVM wizardVM = Helper.GetUserControl<WizardVM>();
		/// <summary>
		/// Filled by Init with one inner list for each text, radio group or check box field: one
		/// control for text and check box fields, one radio button per option for a radio group.
		/// </summary>
		private List<List<UIElement>> uiFields;
		private List<Label> uiCaptions;

		private Grid gridContent;
		private ColumnDefinition colCaptions;
		private ColumnDefinition colValues;

		/// <summary>
		/// Set by the hosting view and called without a null check after each update, so it must be
		/// assigned before the update button is used.
		/// </summary>
		public Action UpdatePdfView;

		public UCWizard(ILogs log, IBL bl, IPdf pdf)
		{
			InitializeComponent();
			_log = log;
			_bl = bl;
			_pdf = pdf;
			uiFields = new List<List<UIElement>>() { };
			uiCaptions = new List<Label>() { };
			gridContent = new Grid() { };
		}

		/// <summary>
		/// Next free grid row; it advances once per input control, not once per field.
		/// </summary>
		int currentRow;
		public void Init()
		{
			currentRow = 0;
			// The grid is reused, so its children, columns and rows are cleared to make repeated
			// Init calls rebuild the form rather than add to it.
			gridContent.Children.Clear();
			gridContent.ColumnDefinitions.Clear();
			gridContent.RowDefinitions.Clear();
			gridWizardContent.Children.Clear();
			colCaptions = new ColumnDefinition();
			colValues = new ColumnDefinition();
			colCaptions.Width = new GridLength(1, GridUnitType.Star);
			colValues.Width = new GridLength(1, GridUnitType.Star);
			gridContent.ColumnDefinitions.Add(colCaptions);
			gridContent.ColumnDefinitions.Add(colValues);
			wizardVM.Init();
			uiFields.Clear();
			uiCaptions.Clear();
			for(var i = 0; i < wizardVM.WizFieldsP.Count(); i++)
			{
				var field = wizardVM.WizFieldsP[i];
				uiCaptions.Add(new Label()
				{
					FontSize = 17,
					Height = 40,
					Content = field.Caption,
					Foreground = new SolidColorBrush(Color.FromArgb(255, 45, 44, 48)),
					FontFamily = (FontFamily)FindResource("OpenSansHebrew"),
					HorizontalAlignment = HorizontalAlignment.Left,
					FlowDirection = FlowDirection.RightToLeft
				});

				List<UIElement> _row = new List<UIElement>() { };
				if(field.FieldType == DebenuFieldType.TextField)
				{
					// The PDF field name may hold dots or spaces, which a WPF Name rejects, so it
					// is kept in Tag.
					var tb = new TextBox()
					{
						Tag = field.FieldName,
						Text = field.Value,
						FontSize = 18,
						Width = 400,
						Height = 30,
						HorizontalAlignment = HorizontalAlignment.Left,
						FlowDirection = FlowDirection.RightToLeft
					};
					_row.Add(tb);
					uiFields.Add(_row);
				}
				else if (field.FieldType == DebenuFieldType.RadioGroupField)
				{
					for(var j = 0; j < field.Radios.Count(); j++)
					{
						var radio = field.Radios[j];
						// Sharing the field name as GroupName makes the options of one field
						// exclusive; an option starts checked when its value equals the field's
						// current value.
						var rb = new RadioButton()
						{
							Content = radio.Caption,
							GroupName = field.FieldName,
							Name = "rb" + i,
							HorizontalAlignment = HorizontalAlignment.Left,
							FlowDirection = FlowDirection.RightToLeft,
							IsChecked = radio.Value == field.Value,
							Height = 30
						};
						_row.Add(rb);
					}
					uiFields.Add(_row);
				}
				else if (field.FieldType == DebenuFieldType.CheckBoxField)
				{
					// A check box reads "Off" or its on state from the PDF.
					var cb = new CheckBox()
					{
						Tag = field.FieldName,
						IsChecked = !string.IsNullOrEmpty(field.Value) && field.Value != "Off",
						Width = 30, Height = 30, 
						HorizontalAlignment = HorizontalAlignment.Left, 
						FlowDirection = FlowDirection.RightToLeft
					};
					_row.Add(cb);
					uiFields.Add(_row);
				}
				// Each control gets its own row in the value column, and the caption goes in the
				// first of them. For example, a text field takes row 0, then a radio group with
				// three options takes rows 1 to 3 with its caption in row 1, leaving currentRow at
				// 4.
				for(var j = 0; j < uiFields[i].Count; j++)
				{
					var caption = uiCaptions[i];
					var value = uiFields[i][j];
					if (j == 0)
					{
						Grid.SetRow(caption, currentRow);
						Grid.SetColumn(caption, 0);
					}
					Grid.SetRow(value, currentRow);
					Grid.SetColumn(value, 1);
					RowDefinition rowDef1 = new RowDefinition();
					gridContent.RowDefinitions.Add(rowDef1);
					currentRow++;
					if (j == 0)
					{
						gridContent.Children.Add(caption);
					}
					gridContent.Children.Add(value);
				}
			}
			gridWizardContent.Children.Add(gridContent);
		}

		private void btnUpdate_OnClick(object sender, RoutedEventArgs e)
		{
			FromUIFieldsToWizFields();
			// The embedding call returns a document, which replaces the cached one before the view
			// is refreshed.
			Cache.PdfDocument = _pdf.EmbedWizardFieldsInPDF(Cache.PdfDocument, wizardVM.WizFieldsP.ToList());
			UpdatePdfView();
			CustomMessageBox.Show("אשף המילוי", "המידע עודכן בהצלחה", false, null);
		}

		public void FromUIFieldsToWizFields()
		{
			for(var i = 0; i < wizardVM.WizFieldsP.Count(); i++)
			{
				if(wizardVM.WizFieldsP[i].FieldType == DebenuFieldType.TextField)
				{
					// Controls are found by position, so this depends on uiFields following
					// WizFieldsP in the same order as Init built them.
					wizardVM.WizFieldsP[i].Value = (uiFields[i][0] as TextBox).Text;
				}
				else if (wizardVM.WizFieldsP[i].FieldType == DebenuFieldType.RadioGroupField)
				{
					for (var j = 0; j < uiFields[i].Count(); j++)
					{
						// If several options read as checked the last one wins; if none is checked
						// the field keeps its earlier value.
						if ((uiFields[i][j] as RadioButton).IsChecked.GetValueOrDefault())
						{
							wizardVM.WizFieldsP[i].Value = wizardVM.WizFieldsP[i].Radios[j].Value;
						}
					}
				}
				else if (wizardVM.WizFieldsP[i].FieldType == DebenuFieldType.CheckBoxField)
				{
					// Writes "Yes" or "Off"; Init treats any value other than empty or "Off" as
					// checked, so these values read back the same way.
					wizardVM.WizFieldsP[i].Value = (uiFields[i][0] as CheckBox).IsChecked.GetValueOrDefault() ? "Yes" : "Off";
				}
			}
		}

		private void svIdentification_OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			ScrollViewer scrollViewer = (ScrollViewer)sender;
			// Delta is positive when the wheel rolls away from the user (120 per notch), so the
			// offset drops by 120 and the content moves up; marking the event handled stops it
			// from reaching outer scroll viewers.
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
			e.Handled = true;
		}
	}
}
