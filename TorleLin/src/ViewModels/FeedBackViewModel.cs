/*
 * View model behind a multi-step feedback popup: a yes/no question, a follow-up yes/no question, a
 * rating-with-message step, and a closing thank-you screen. Calling SetDisplayStep starts the flow
 * by filling the first question, showing it, submitting a FeedbackStarted record and clearing two
 * App flags. ButtonCommand receives each button's FeedbackStepAnswer, fills the next step's texts,
 * switches the visible step through UpdateDisplayToStep, and then ProcessStep submits a Feedback
 * record through AccountProvider. ChangeRatingCommand records the chosen rating and highlights its
 * image; that rating and the typed message are sent only with the final rating answer.
 */
using TorleLin.Models;
using System;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using TorleLin.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class FeedBackViewModel : BaseViewModel
    {
        /// <summary>
        /// Visibility flags for the four steps, all false until SetDisplayStep runs;
        /// UpdateDisplayToStep always sets all four so that just the current step's flag is true.
        /// </summary>
        private bool _showFeedbackStep1;
        private bool _showFeedbackStep2;
        private bool _showFeedbackRatingStep;
        private bool _showFeedbackDone;
        private ICommand _changeRatingCommand;
        /// <summary>
        /// Image file names for the five rating buttons; each holds an "_unselected" name, except
        /// the chosen one, whose name has "_selected" in its place.
        /// </summary>
        private string _scale1Image;
        private string _scale2Image;
        private string _scale3Image;
        private string _scale4Image;
        private string _scale5Image;
        private string _questionText;
        private string _questionRatingText;
        /// <summary>
        /// Journey passed to the constructor and copied unchanged into every Feedback record this
        /// view model submits.
        /// </summary>
        private FeedbackJourney _feedbackJourney;
        /// <summary>
        /// Free-text message from the rating step; it is read only by ProcessStep for the two
        /// rating answers.
        /// </summary>
        private string _ratingQuestionResponse;
        /// <summary>
        /// Stays 0 until a rating is chosen, so a rating answer given with no selection submits
        /// Rating 0.
        /// </summary>
        private int _selectedRating;
        private ICommand _buttonCommand;
        /// <summary>
        /// Captured once in the constructor and reused for every submitted record.
        /// </summary>
        private string _deviceInfo;
        private string _step1QuestionText;
        private string _step1PositiveButtonText;
        private string _step1NegativeButtonText;
        private string _step2QuestionText;
        private string _step2PositiveButtonText;
        private string _step2NegativeButtonText;
        private string _stepDoneHeaderText;
        private string _stepDoneText;
        private string _appVersion;

        /// <summary>
        /// Setters on these flags raise PropertyChanged only when the value actually changes, so
        /// UpdateDisplayToStep can assign all four each time without redundant notifications.
        /// </summary>
        public bool ShowFeedbackStep1
        {
            get { return _showFeedbackStep1; }
            set
            {
                if (_showFeedbackStep1 == value) return;
                _showFeedbackStep1 = value;
                OnPropertyChanged(nameof(ShowFeedbackStep1));
            }
        }

        public bool ShowFeedbackStep2
        {
            get { return _showFeedbackStep2; }
            set
            {
                if (_showFeedbackStep2 == value) return;
                _showFeedbackStep2 = value;
                OnPropertyChanged(nameof(ShowFeedbackStep2));
            }
        }

        public bool ShowFeedbackRatingStep
        {
            get { return _showFeedbackRatingStep; }
            set
            {
                if (_showFeedbackRatingStep == value) return;
                _showFeedbackRatingStep = value;
                OnPropertyChanged(nameof(ShowFeedbackRatingStep));
            }
        }

        public bool ShowFeedbackDone
        {
            get { return _showFeedbackDone; }
            set
            {
                if (_showFeedbackDone == value) return;
                _showFeedbackDone = value;
                OnPropertyChanged(nameof(ShowFeedbackDone));
            }
        }

        /// <summary>
        /// Assigned only in the constructor; the private setter stops the view from replacing it.
        /// </summary>
        public ICommand ChangeRatingCommand
        {
            get => _changeRatingCommand;
            private set
            {
                if (Equals(_changeRatingCommand, value)) return;
                _changeRatingCommand = value;
                OnPropertyChanged(nameof(ChangeRatingCommand));
            }
        }

        /// <summary>
        /// Ordinal string comparison here behaves the same as the == check used in the Scale4 and
        /// Scale5 setters.
        /// </summary>
        public string Scale1Image
        {
            get => _scale1Image;
            set
            {
                if (string.Equals(_scale1Image, value, StringComparison.Ordinal)) return;
                _scale1Image = value;
                OnPropertyChanged(nameof(Scale1Image));
            }
        }

        public string Scale2Image
        {
            get => _scale2Image;
            set
            {
                if (string.Equals(_scale2Image, value, StringComparison.Ordinal)) return;
                _scale2Image = value;
                OnPropertyChanged(nameof(Scale2Image));
            }
        }

        public string Scale3Image
        {
            get => _scale3Image;
            set
            {
                if (string.Equals(_scale3Image, value, StringComparison.Ordinal)) return;
                _scale3Image = value;
                OnPropertyChanged(nameof(Scale3Image));
            }
        }

        public string Scale4Image
        {
            get => _scale4Image;
            set
            {
                if (_scale4Image == value) return;
                _scale4Image = value;
                OnPropertyChanged(nameof(Scale4Image));
            }
        }

        public string Scale5Image
        {
            get => _scale5Image;
            set
            {
                if (_scale5Image == value) return;
                _scale5Image = value;
                OnPropertyChanged(nameof(Scale5Image));
            }
        }

        public string QuestionText
        {
            get => _questionText;
            set
            {
                if (_questionText == value) return;
                _questionText = value;
                OnPropertyChanged(nameof(QuestionText));
            }
        }

        public string QuestionRatingText
        {
            get => _questionRatingText;
            set
            {
                if (_questionRatingText == value) return;
                _questionRatingText = value;
                OnPropertyChanged(nameof(QuestionRatingText));
            }
        }

        /// <summary>
        /// Bound to the rating step's text entry; read at submit time by ProcessStep.
        /// </summary>
        public string RatingQuestionResponse
        {
            get => _ratingQuestionResponse;
            set
            {
                if (_ratingQuestionResponse == value) return;
                _ratingQuestionResponse = value;
                OnPropertyChanged(nameof(RatingQuestionResponse));
            }
        }

        /// <summary>
        /// The only path ChangeRatingValue uses to store the rating, skipping the write when the
        /// value has not changed.
        /// </summary>
        private int _selectedRatingScale
        {
            get => _selectedRating;
            set
            {
                if (_selectedRating == value) return;
                _selectedRating = value;
                OnPropertyChanged(nameof(_selectedRating));
            }
        }

        /// <summary>
        /// Single command shared by every step's buttons; each button's parameter is a
        /// FeedbackStepAnswer that tells ButtonClicked which answer was given.
        /// </summary>
        public ICommand ButtonCommand
        {
            get => _buttonCommand;
            private set
            {
                if (Equals(_buttonCommand, value)) return;
                _buttonCommand = value;
                OnPropertyChanged(nameof(ButtonCommand));
            }
        }

        /// <summary>
        /// Filled by SetupQuestion1 when the flow starts.
        /// </summary>
        public string Step1QuestionText
        {
            get => _step1QuestionText;
            set
            {
                if (_step1QuestionText == value) return;
                _step1QuestionText = value;
                OnPropertyChanged(nameof(Step1QuestionText));
            }
        }

        public string Step1PositiveButtonText
        {
            get => _step1PositiveButtonText;
            set
            {
                if (_step1PositiveButtonText == value) return;
                _step1PositiveButtonText = value;
                OnPropertyChanged(nameof(Step1PositiveButtonText));
            }
        }

        public string Step1NegativeButtonText
        {
            get => _step1NegativeButtonText;
            set
            {
                if (_step1NegativeButtonText == value) return;
                _step1NegativeButtonText = value;
                OnPropertyChanged(nameof(Step1NegativeButtonText));
            }
        }

        /// <summary>
        /// Filled by SetupQuestion2, whose question text depends on the step 1 answer.
        /// </summary>
        public string Step2QuestionText
        {
            get => _step2QuestionText;
            set
            {
                if (_step2QuestionText == value) return;
                _step2QuestionText = value;
                OnPropertyChanged(nameof(Step2QuestionText));
            }
        }

        public string Step2PositiveButtonText
        {
            get => _step2PositiveButtonText;
            set
            {
                if (_step2PositiveButtonText == value) return;
                _step2PositiveButtonText = value;
                OnPropertyChanged(nameof(Step2PositiveButtonText));
            }
        }

        public string Step2NegativeButtonText
        {
            get => _step2NegativeButtonText;
            set
            {
                if (_step2NegativeButtonText == value) return;
                _step2NegativeButtonText = value;
                OnPropertyChanged(nameof(Step2NegativeButtonText));
            }
        }

        /// <summary>
        /// Filled by SetupDone once either rating answer is given.
        /// </summary>
        public string StepDoneHeaderText
        {
            get => _stepDoneHeaderText;
            set
            {
                if (_stepDoneHeaderText == value) return;
                _stepDoneHeaderText = value;
                OnPropertyChanged(nameof(StepDoneHeaderText));
            }
        }

        public string StepDoneText
        {
            get => _stepDoneText;
            set
            {
                if (_stepDoneText == value) return;
                _stepDoneText = value;
                OnPropertyChanged(nameof(StepDoneText));
            }
        }

        /// <summary>
        /// SetRatingImages runs here so all five images have unselected names before the view first
        /// binds to them; the app version comes from the platform implementation of IVersionHelper
        /// resolved through DependencyService.
        /// </summary>
        public FeedBackViewModel(INavigation navigation, FeedbackJourney feedbackJourney) : base(navigation)
        {
            IsBusy = false;
            _feedbackJourney = feedbackJourney;
            ChangeRatingCommand = new Command(ChangeRatingValue);
            SetRatingImages();

            ButtonCommand = new Command(ButtonClicked);

            _deviceInfo = DeviceHelper.GetDeviceInfo();

            _appVersion = DependencyService.Get<IVersionHelper>().GetCodeBuildVersion();
        }

        private void SetupQuestion1()
        {
            // The question text interpolates AppSelectOptions.CompanyName.
            Step1QuestionText = $"Enjoying the {AppSelectOptions.CompanyName} app?";
            Step1PositiveButtonText = "Yes!";
            Step1NegativeButtonText = "Not really";
        }

        /// <summary>
        /// For example, Step1Positive calls this with true and shows "How about telling us what you
        /// liked?"; Step1Negative asks for feedback instead. The button texts are the same either
        /// way.
        /// </summary>
        private void SetupQuestion2(bool isPositiveResponse)
        {
            Step2QuestionText = isPositiveResponse
                ? "How about telling us what you liked?"
                : "Would you mind giving us some feedback?";
            Step2PositiveButtonText = "Ok, sure";
            Step2NegativeButtonText = "No, thanks";
        }

        private void SetupRatingQuestion()
        {
            QuestionRatingText = "What do you think of our app?";
            QuestionText = "What would you like to share with us?";
        }

        private void SetupDone()
        {
            StepDoneHeaderText = "We got your feedback!";
            StepDoneText = "And we really appreciate it, thank you!";
        }

        /// <summary>
        /// Entry point for the flow; texts are set before step 1 is shown so the view never
        /// displays it empty, and the start record is submitted afterwards.
        /// </summary>
        public void SetDisplayStep()
        {
            SetupQuestion1();
            UpdateDisplayToStep(DisplayStep.Step1);
            
            //Submit that Feedback process has been started
            StartFeedbackProcess();
        }
   
        /// <summary>
        /// The start record has no Answer, Rating or Message set, only journey, step, version and
        /// device info. The two Allow flags on the running App are then set to false.
        /// </summary>
        private void StartFeedbackProcess()
        {
            Feedback f = new Feedback();
            f.Journey = _feedbackJourney;
            f.Step = FeedbackStep.FeedbackStarted;
            f.AppVersion = _appVersion;
            f.DeviceInfo = _deviceInfo;            
            AccountProvider.SubmitFeedbackStep(f);

            //Reset Allow Question flags
            (Application.Current as App).AllowFeedback = false;
            (Application.Current as App).AllowEftFeedback = false;
        }

        /// <summary>
        /// Maps a step to the four visibility flags; a value matching no case leaves the current
        /// display unchanged.
        /// </summary>
        private void UpdateDisplayToStep(DisplayStep step)
        {
            switch (step)
            {
                case DisplayStep.Step1:
                    ShowFeedbackStep1 = true;
                    ShowFeedbackStep2 = false;
                    ShowFeedbackRatingStep = false;
                    ShowFeedbackDone = false;
                    break;
                case DisplayStep.Step2:
                    ShowFeedbackStep1 = false;
                    ShowFeedbackStep2 = true;
                    ShowFeedbackRatingStep = false;
                    ShowFeedbackDone = false;
                    break;
                case DisplayStep.RatingStep:
                    ShowFeedbackStep1 = false;
                    ShowFeedbackStep2 = false;
                    ShowFeedbackRatingStep = true;
                    ShowFeedbackDone = false;
                    break;
                case DisplayStep.Done:
                    ShowFeedbackStep1 = false;
                    ShowFeedbackStep2 = false;
                    ShowFeedbackRatingStep = false;
                    ShowFeedbackDone = true;
                    break;
            }
        }

        /// <summary>
        /// Drives the step transitions and then records the answer. The parameter is unboxed
        /// directly to FeedbackStepAnswer, so a button bound with a parameter of another type, such
        /// as a string, throws here.
        /// </summary>
        private void ButtonClicked(object val)
        {
            FeedbackStepAnswer answer = (FeedbackStepAnswer) val;

            bool processAnswer = true;

            switch (answer)
            {
                // Both step 1 answers lead to step 2 and differ only in the question text it
                // shows.
                case FeedbackStepAnswer.Step1Negative:
                    SetupQuestion2(false);
                    UpdateDisplayToStep(DisplayStep.Step2);
                    break;
                case FeedbackStepAnswer.Step1Positive:
                    SetupQuestion2(true);
                    UpdateDisplayToStep(DisplayStep.Step2);
                    break;
                // Closes the popup without awaiting, but processAnswer stays true, so an
                // AnswerQuestion2 record with Answer false is still submitted.
                case FeedbackStepAnswer.Step2Negative:
                    PopupNavigation.PopAsync();
                    break;
                // Only a yes at step 2 reaches the rating step, so only that branch can lead to a
                // submitted Rating and Message.
                case FeedbackStepAnswer.Step2Positive:
                    SetupRatingQuestion();
                    UpdateDisplayToStep(DisplayStep.RatingStep);
                    break;
                // Both rating answers reach Done with its texts; the outcome is told apart by the
                // Answer flag sent in ProcessStep.
                case FeedbackStepAnswer.RatingNegative:
                case FeedbackStepAnswer.RatingPositive:
                    SetupDone();
                    UpdateDisplayToStep(DisplayStep.Done);
                    break;
                // The thank-you screen's button only closes the popup; clearing processAnswer
                // keeps it from submitting any record.
                case FeedbackStepAnswer.StepDone:
                    PopupNavigation.PopAsync();
                    processAnswer = false;
                    break;
            }

            // Runs after the display has already changed, so the record is sent once the new step
            // is showing.
            if (processAnswer)
            {
                ProcessStep(answer);
            }
        }

        /// <summary>
        /// Builds one Feedback record per answer. Example: after choosing rating 4 and typing
        /// "Great", RatingPositive yields Step SubmitFeedback, Answer true, Rating 4 and Message
        /// "Great"; a step 1 answer carries no Rating or Message.
        /// </summary>
        private void ProcessStep(FeedbackStepAnswer feedbackStepAnswer)
        {
            Feedback f = new Feedback();
            f.Step = GetFeedbackStepFromAnswer( feedbackStepAnswer );
            f.Journey = _feedbackJourney;
            f.Answer = GetValueOfFeedbackStepAnswer(feedbackStepAnswer);
            f.AppVersion = _appVersion;
            f.DeviceInfo = _deviceInfo;

            //If last step, need to include rating selection and any feedback message
            if (feedbackStepAnswer == FeedbackStepAnswer.RatingNegative ||
                feedbackStepAnswer == FeedbackStepAnswer.RatingPositive)
            {
                f.Rating = _selectedRating;
                f.Message = RatingQuestionResponse;
            }

            AccountProvider.SubmitFeedbackStep(f);
        }

        /// <summary>
        /// Pairs each positive/negative answer with the question it answers; anything else,
        /// including StepDone, falls to FeedbackStarted, though ButtonClicked never passes StepDone
        /// here.
        /// </summary>
        private FeedbackStep GetFeedbackStepFromAnswer(FeedbackStepAnswer feedbackStepAnswer)
        {
            switch (feedbackStepAnswer)
            {
                case FeedbackStepAnswer.Step1Positive:
                case FeedbackStepAnswer.Step1Negative:
                    return FeedbackStep.AnswerQuestion1;
                case FeedbackStepAnswer.Step2Positive:
                case FeedbackStepAnswer.Step2Negative:
                    return FeedbackStep.AnswerQuestion2;
                case FeedbackStepAnswer.RatingPositive:
                case FeedbackStepAnswer.RatingNegative:
                    return FeedbackStep.SubmitFeedback;
                default:
                    return FeedbackStep.FeedbackStarted;
            }
        }

        /// <summary>
        /// Only the three negative answers give false; every other value, StepDone included, gives
        /// true.
        /// </summary>
        private bool GetValueOfFeedbackStepAnswer(FeedbackStepAnswer feedbackStepAnswer)
        {
            switch (feedbackStepAnswer)
            {
                case FeedbackStepAnswer.Step1Negative:
                case FeedbackStepAnswer.Step2Negative:
                case FeedbackStepAnswer.RatingNegative:
                    return false;
                default:
                    return true;
            }
        }
        
        /// <summary>
        /// Resets all five images to unselected; the constructor uses it for the starting state and
        /// ChangeRatingValue calls it first so that a new selection clears the previous one.
        /// </summary>
        private void SetRatingImages()
        {
            Scale1Image = "g_scale1_unselected.png";
            Scale2Image = "g_scale2_unselected.png";
            Scale3Image = "g_scale3_unselected.png";
            Scale4Image = "g_scale4_unselected.png";
            Scale5Image = "g_scale5_unselected.png";
        }

        /// <summary>
        /// The command parameter is a numeric string. Example: "3" converts to 3, is stored as the
        /// rating, and Scale3Image becomes "g_scale3_selected.png" while the others stay
        /// unselected. A value outside 1 to 5 is still stored but leaves all images unselected; a
        /// non-numeric string throws FormatException, and a parameter that is not a string throws
        /// InvalidCastException.
        /// </summary>
        private void ChangeRatingValue(object val)
        {
            SetRatingImages();

            int rating = Convert.ToInt32((string) val);
            _selectedRatingScale = rating;

            switch (rating)
            {
                case 1:
                    Scale1Image = SwitchImageToSelected(Scale1Image);
                    break;
                case 2:
                    Scale2Image = SwitchImageToSelected(Scale2Image);
                    break;
                case 3:
                    Scale3Image = SwitchImageToSelected(Scale3Image);
                    break;
                case 4:
                    Scale4Image = SwitchImageToSelected(Scale4Image);
                    break;
                case 5:
                    Scale5Image = SwitchImageToSelected(Scale5Image);
                    break;
            }
        }

        /// <summary>
        /// Swaps the "_unselected" part of the file name, turning "g_scale2_unselected.png" into
        /// "g_scale2_selected.png"; a name without that part comes back unchanged.
        /// </summary>
        private string SwitchImageToSelected(string scaleImage)
        {
            return scaleImage.Replace("_unselected", "_selected");
        }
    }
}
