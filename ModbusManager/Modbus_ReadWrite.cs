/*
 * Runs Modbus read and write jobs on a BackgroundWorker while a modal progress dialog shows status
 * and errors. Each public entry point records the job in action, builds the list of items to read
 * where needed, sets the progress size and calls Start. Start launches the worker and blocks in
 * ShowDialog until the dialog closes. The worker connects, dispatches on action and disconnects in
 * finally. Read values collect in unitInfoList, and the completion handler applies them to the
 * data items only for unit-type and full reads that were not cancelled. A true return means the
 * dialog recorded no error message.
 */
using System;
using System.Collections.Generic;
using DataController;
using System.ComponentModel;
using MiveNix;
using UserCommSettings;
using System.Windows.Forms;
using Modbus;

namespace ModbusManager
{
    public class Modbus_ReadWrite
    {

        /// <summary>
        /// Selects which job doWork runs and whether the completion handler applies the values
        /// read.
        /// </summary>
        private enum eAction
        {
            Read_UnitType,
            Read_UnitInfo,
            Read_All,
            Write_All
        }

        /// <summary>
        /// Results of checkUnit: WrongTag means the variant does not fit the firmware, WrongDriver
        /// means the selected driver does not fit the firmware.
        /// </summary>
        private enum eCompatibilityError
        {
            None,
            WrongDriver,
            WrongTag
        }

        private DataManager dataManager;
        private MBManager mbManager;
        private eAction action;
        private ModbusProgressForm progressForm;
        /// <summary>
        /// Created once and reused for every job, so a new job may start only after the previous
        /// one has completed; RunWorkerAsync throws while the worker is busy.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        private bool autoCloseOnSuccess;

        /// <summary>
        /// The same List object is handed out to callers and filled in place by the worker, so
        /// callers see the values once Start returns.
        /// </summary>
        private List<UnitInfo> unitInfoList = new List<UnitInfo>();

        /// <summary>
        /// Wires the three worker events once and sets the dialog's localized captions. action
        /// stays Read_UnitInfo until an entry point sets it.
        /// </summary>
        public Modbus_ReadWrite(DataManager DataManager, MBManager MbManager)
        {
            this.dataManager = DataManager;
            this.mbManager = MbManager;
            this.action = eAction.Read_UnitInfo;
            progressForm = new ModbusProgressForm(backgroundWorker);
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_Completed);
            progressForm.Form_Title = Language.LanguageContainer.Get_MiveNix_String("79");
            progressForm.CloseButton_Text = Language.LanguageContainer.Get_MiveNix_String("General_Close");
            progressForm.CancelButton_Text = Language.LanguageContainer.Get_MiveNix_String("General_Cancel");
            progressForm.Status_Text = Language.LanguageContainer.Get_MiveNix_String("ProgressStatus");
            progressForm.Parameter_Text = Language.LanguageContainer.Get_MiveNix_String("ProgressParameter");
            progressForm.Error_Text = Language.LanguageContainer.Get_MiveNix_String("ProgressErrors");
        }

        /// <summary>
        /// Reads the variant, the firmware build and three serial-number words, then checks them
        /// against the selected driver. Returns false if the read recorded errors, if the firmware
        /// build is zero, or on either mismatch. A driver mismatch also restarts the application
        /// through generateError.
        /// </summary>
        public bool Read_UnitType(out List<UnitInfo> UnitInfoList, bool AutoCloseIfSuccessful = false)
        {
            this.action = eAction.Read_UnitType;

            UnitInfoList = new List<UnitInfo>();
            unitInfoList = UnitInfoList;

            // Order matters: DeviceDriverMatcher and the serial-number formatting below index this list by
            // position.
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.Variant")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("UnitInfo.FirmwareBuild")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("UnitInfo.SerialNumberLow")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("UnitInfo.SerialNumberMid")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("UnitInfo.SerialNumberHigh")));
            progressForm.Progress_Size = unitInfoList.Count;

            if (!Start(AutoCloseIfSuccessful))
            {
                return false;
            }

            string connectedUnit = "";
            string loadedFirmware = "";

            // check to make sure data is valid
            if (unitInfoList[1].value.Equals(0m))
            {
                // A failed read leaves an entry at its initial 0, so a zero firmware build stands
                // for a read that did not succeed.
                return false;
            }

            // The high, mid and low words are printed as four hex digits each, most significant
            // first: 0x0001, 0x0203 and 0x0A0B give "000102030A0B".
            string serialNumber = string.Format("{0:X4}{1:X4}{2:X4}", (ushort)unitInfoList[4].value, (ushort)unitInfoList[3].value, (ushort)unitInfoList[2].value);

            string selectedDriver;
            DeviceDriverMatcher.EUnitType unitType;
            // The matcher reads the list by position, and its outputs feed the mismatch messages
            // below.
            DeviceDriverMatcher.ECompatibilityError flag = new DeviceDriverMatcher().DoesDriverMatch(unitInfoList, dataManager, out selectedDriver, out loadedFirmware, out unitType);
            connectedUnit = unitType.ToString();

            // A tag mismatch only informs the user; unlike a driver mismatch, it does not restart
            // the application.
            if (flag == DeviceDriverMatcher.ECompatibilityError.WrongTag)
            {
                string message = String.Format(Language.LanguageContainer.Get_MiveNix_String("FW_UnitType_Mismatch"), loadedFirmware, connectedUnit, serialNumber);
                MessageBox.Show(message, Language.LanguageContainer.Get_MiveNix_String("FW_UnitType_Mismatch_Title"), MessageBoxButtons.OK);
                return false;
            }
            else if (flag == DeviceDriverMatcher.ECompatibilityError.WrongDriver)
            {
                generateError(selectedDriver, loadedFirmware);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides compatibility from the first two digits of the firmware build's decimal text and
        /// from the variant number. For example, build 6012 gives "60", which needs variant 1 and
        /// one of two accepted driver strings. Text shorter than two characters, such as build 5,
        /// makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private eCompatibilityError checkUnit(List<UnitInfo> UnitInfoList, out string deviceConnected, out string firmwareLoaded)
        {
            deviceConnected = "";
            string fwType = UnitInfoList[1].value.ToString();
            int pmType = (int)UnitInfoList[0].value;

            // check part of fw version
            fwType = fwType.Substring(0, 2);

            // check if unit is implementation of maxvu standard or extrusion
            string connectedDriver = getReadableTypeString(dataManager.SelectedDriverString);
            firmwareLoaded = getReadableTypeString(fwType);
            deviceConnected = getReadableUnitType(pmType, fwType);

            // validate that the unit variant matches the firmware type, then that the selected driver matches the firmware
            if ((fwType == "70" || fwType == "11") && (UnitInfoList[0].value != 0) ||
                ((fwType == "60" || fwType == "10") && (UnitInfoList[0].value != 1)) ||
                (((fwType == "12") && (UnitInfoList[0].value != 2))))
            {
                return eCompatibilityError.WrongTag;
            }
            else if ((fwType.Equals("60")) && !(dataManager.SelectedDriverString.Equals("MaxVU_DeviceDriver") || dataManager.SelectedDriverString.Equals("Lanbeno_20_Series")) || firmwareLoaded != connectedDriver)
            {
                return eCompatibilityError.WrongDriver;
            }

            return eCompatibilityError.None;
        }

        /// <summary>
        /// Builds a label from a family prefix chosen by fwType and a suffix chosen by the variant
        /// number. For example, fwType "11" with variant 0 gives the rail prefix plus " Extrusion".
        /// </summary>
        private string getReadableUnitType(int unitType, string fwType)
        {
            string outputString = "";

            if (fwType == "10" || fwType == "11" || fwType == "12")
            {
                outputString = "MaxVU Rail";
            }
            else if (fwType == "60" || fwType == "70")
            {
                outputString = "MaxVU";
            }
            else
            {
                outputString = "Unknown";
            }

            switch (unitType)
            {
                case 0:
                    outputString += " Extrusion";
                    break;
                case 1:
                    outputString += " Standard";
                    break;
                case 2:
                    outputString += " Limiter";
                    break;
                default:
                    outputString += " Unknown";
                    break;
            }

            return outputString;
        }

        /// <summary>
        /// Maps both firmware prefixes and driver strings onto one set of readable names, so
        /// checkUnit can compare the two by string equality. Anything unlisted becomes "Unknown".
        /// </summary>
        private string getReadableTypeString(string StringToCheck)
        {
            // maxvu standard
            if (StringToCheck.Equals("60") || StringToCheck.Equals("MaxVU_DeviceDriver") || StringToCheck.Equals("Lanbeno_20_Series"))
            {
                return "MaxVU Standard";
            }
            // maxvu extrusion
            else if (StringToCheck.Equals("70") || StringToCheck.Equals("MaxVU_Plastics_DeviceDriver"))
            {
                return "MaxVU Extrusion";
            }
            // maxvu RAIL standard            
            else if (StringToCheck.Equals("10") || StringToCheck.Equals("MaxVU_Rail_DeviceDriver"))
            {
                return "MaxVU Rail Standard";
            }
            // maxvu RAIL extrusion
            else if (StringToCheck.Equals("11") || StringToCheck.Equals("MaxVU_Rail_Plastics_DeviceDriver"))
            {
                return "MaxVU Rail Extrusion";
            }
            // maxvu RAIL limiter
            else if (StringToCheck.Equals("12") || StringToCheck.Equals("ZendeVo"))
            {
                return "MaxVU Rail Limiter";
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Shows the mismatch and then calls Application.Restart, which shuts the application down
        /// and starts a new instance.
        /// </summary>
        private void generateError(string driverSelected, string deviceConnected)
        {
            string message = String.Format(Language.LanguageContainer.Get_MiveNix_String("Wrong_Driver_Sel"), driverSelected, deviceConnected);
            MessageBox.Show(message, Language.LanguageContainer.Get_MiveNix_String("Wrong_Driver_Title"), MessageBoxButtons.OK);
            Application.Restart();
        }

        /// <summary>
        /// Reads the option items into the caller's list. The values are not applied to the data
        /// items, since the completion handler does nothing for Read_UnitInfo. The three listed
        /// driver strings read the digital-input item in the first slot; other drivers read the
        /// model type there.
        /// </summary>
        public bool Read_UnitInformation(out List<UnitInfo> UnitInfoList, bool AutoCloseIfSuccessful = false)
        {
            action = eAction.Read_UnitInfo;

            UnitInfoList = new List<UnitInfo>();
            unitInfoList = UnitInfoList;

            string selectedDriverString = this.dataManager.SelectedDriverString;
            if (selectedDriverString.Equals("MaxVU_Rail_DeviceDriver") || selectedDriverString.Equals("MaxVU_Rail_Plastics_DeviceDriver") || selectedDriverString.Equals("ZendeVo"))
            {
                unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.DigitalInput")));
            }
            else
            {
                unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.ModelType")));
            }
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.SupplyVoltage")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.Option1")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.Option2")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.Option3")));
            unitInfoList.Add(new UnitInfo(dataManager.FindDataItem("Options.OptionA")));
            progressForm.Progress_Size = unitInfoList.Count;

            return Start(AutoCloseIfSuccessful);
        }

        public bool Read_AllParameters(bool AutoCloseIfSuccessful = false)
        {
            action = eAction.Read_All;
            // A fresh list collects every item read successfully, and the progress bar spans the
            // full data item count.
            unitInfoList = new List<UnitInfo>();
            progressForm.Progress_Size = dataManager.GetDataItemCount();
            return Start(AutoCloseIfSuccessful);
        }

        public bool Write_AllParameters(bool AutoCloseIfSuccessful = false)
        {
            // No list is built: the worker walks the data manager directly and writes each
            // eligible item.
            action = eAction.Write_All;
            progressForm.Progress_Size = dataManager.GetDataItemCount();
            return Start(AutoCloseIfSuccessful);
        }

        /// <summary>
        /// The worker runs while ShowDialog blocks, until the user or the completion handler closes
        /// the dialog. A user cancel also posts an error message in doWork, so a cancelled job
        /// returns false as well.
        /// </summary>
        private bool Start(bool AutoCloseIfSuccessful = false)
        {
            autoCloseOnSuccess = AutoCloseIfSuccessful;

            // Only Cancel is usable while the job runs; Close is enabled by an error or by
            // completion.
            progressForm.CancelButton_Enabled = true;
            progressForm.CloseButton_Enabled = false;

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.RunWorkerAsync();

            progressForm.ShowDialog();

            return !progressForm.IsErrorPresent();
        }

        /// <summary>
        /// Runs on the worker thread. Disconnect sits in finally, so it runs after success, cancel
        /// or exception alike.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.mbManager.ModbusConnect();
                this.doWork(e);
            }
            catch (Exception exception)
            {
                // The failure is listed in the dialog, and the run ends as cancelled so that no
                // partial values are applied.
                Result.Result r = new Result.Result(false);
                r.ErrorMessage = exception.Message;
                backgroundWorker.ReportProgress(progressForm.Progress_Size, new ProgressInfo(null, r, exception.Message));
                e.Cancel = true;
                MessageBox.Show(exception.Message, "Unexpected Exception Occurred");
            }
            finally
            {
                this.mbManager.ModbusDisConnect();
            }
        }

        private void doWork(DoWorkEventArgs e)
        {
            switch (action)
            {
                case eAction.Read_UnitType:
                    doWork_GetUnitInfo(Language.LanguageContainer.Get_MiveNix_String("44"));
                    break;
                case eAction.Read_UnitInfo:
                    doWork_GetUnitInfo(Language.LanguageContainer.Get_MiveNix_String("44"));
                    break;
                case eAction.Read_All:
                    doWork_GetAllParameters(Language.LanguageContainer.Get_MiveNix_String("44"));
                    break;
                case eAction.Write_All:
                    doWork_SetAllParameters(Language.LanguageContainer.Get_MiveNix_String("46"));
                    break;
            }

            // The cancel check comes after the job, so a stop from the user or from a read timeout
            // is reported once and marks the run as cancelled. That mark keeps the completion
            // handler from applying values.
            if (backgroundWorker.CancellationPending)
            {
                Result.Result r = new Result.Result(false);
                string str = Language.LanguageContainer.Get_MiveNix_String("45");
                ProgressInfo progress = new ProgressInfo(null, r, str);
                r.ErrorMessage = Language.LanguageContainer.Get_MiveNix_String("45");
                backgroundWorker.ReportProgress(progressForm.Progress_Size, progress);
                e.Cancel = true;
            }
        }

        private void doWork_GetUnitInfo(string ActionStatus)
        {
            int progress = 0;

            // Each entry's value is read in place through ref. The loop stops at the first failed
            // or skipped read, or on cancel, and leaves later entries at 0.
            foreach (UnitInfo unitInfo in unitInfoList)
            {
                Result.Result result = ReadItem(unitInfo.DI, ActionStatus, ref unitInfo.value, ref progress);

                if (backgroundWorker.CancellationPending || !result.Success)
                {
                    break;
                }
            }
        }

        private void doWork_GetAllParameters(string ActionStatus)
        {
            int progress = 0;

            //clear sort indexes
            dataManager.ClearIndexes();

            DataItem DI = null;
            decimal readValue = 0;

            // Items that fail to read are left out of the list, so the completion handler updates
            // only values that were read. A failed read does not stop this loop; only cancellation
            // does, including the cancel raised by a timeout.
            while (dataManager.GetNextDataItem(ref DI) && !backgroundWorker.CancellationPending)
            {
                readValue = 0;
                if (ReadItem(DI, ActionStatus, ref readValue, ref progress).Success)
                {
                    unitInfoList.Add(new UnitInfo(DI, readValue));
                }
            }
        }

        private void doWork_SetAllParameters(string ActionStatus)
        {
            int progress = 0;

            //clear sort indexes
            dataManager.ClearIndexes();

            DataItem DI = null;

            while (dataManager.GetNextDataItem(ref DI) && !backgroundWorker.CancellationPending)
            {
                System.Console.Write(DI.Name);

                // Each write reports progress and carries the Result only on failure, so the
                // dialog lists errors only for failed writes. A failed write does not stop the
                // loop.
                if (DI.Downloadable && DI.IsWritable())
                {
                    Result.Result result = mbManager.writeModbus(DI);
                    ProgressInfo progress2;
                    if (!result.Success)
                    {
                        progress2 = new ProgressInfo(DI, result, ActionStatus);
                    }
                    else
                    {
                        progress2 = new ProgressInfo(DI, null, ActionStatus);
                    }

                    backgroundWorker.ReportProgress(progress, progress2);
                    System.Console.WriteLine(" - Downloaded");

                }
                else
                {
                    System.Console.WriteLine(" - Not Downloadable or Writable");
                }

                // Every item advances the counter, written or not, so the bar ends at the data
                // item count.
                progress++;
            }
        }



        /// <summary>
        /// Reads one item only if it is uploadable and readable, posting its name to the dialog
        /// before the bus access. A skipped item returns the initial failed Result, which ends
        /// doWork_GetUnitInfo's loop but not the full read. progress advances in every case.
        /// </summary>
        private Result.Result ReadItem(DataItem DI, string status, ref decimal readValue, ref int progress)
        {
            Result.Result r = new Result.Result(false);

            if (DI.Uploadable && DI.IsReadable())
            {
                decimal DIValue = 0;

                ProgressInfo progress2 = new ProgressInfo(DI, new Result.Result(true), status);
                backgroundWorker.ReportProgress(progress, progress2);

                r = mbManager.readModbus(DI, ref DIValue);

                if (r.Success)
                {
                    if (DI != null)
                    {
                        readValue = DIValue;
                        r.Success = true;
                    }
                }
                else
                {
                    // Handling depends on the accessor's status object. No status means an
                    // unexpected failure, shown at once. A timeout shows an extended message and
                    // cancels the whole job. Any other code is only listed in the dialog.
                    if (r.UserObject == null)
                    {
                        backgroundWorker.ReportProgress(progressForm.Progress_Size, new ProgressInfo(DI, r, status));
                        MessageBox.Show(String.Format("Error!" + Environment.NewLine + r.ErrorMessage));
                    }
                    else if ((Modbus.Errors)r.UserObject == Modbus.Errors.Timeout)
                    {
                        r.ErrorMessage = Language.LanguageContainer.Get_MiveNix_String("Timeout_Extended");
                        MiveNix.ProgressInfo progress3 = new ProgressInfo(DI, r, r.ErrorMessage);
                        backgroundWorker.ReportProgress(progressForm.Progress_Size, progress3);
                        MessageBox.Show(Language.LanguageContainer.Get_MiveNix_String("Timeout_Extended"),
                            Language.LanguageContainer.Get_MiveNix_String("Timeout"));
                        backgroundWorker.CancelAsync();
                    }
                    else
                    {
                        MiveNix.ProgressInfo progress3 = new ProgressInfo(DI, r, status);
                        backgroundWorker.ReportProgress(progressForm.Progress_Size, progress3);
                    }
                }
            }

            progress = progress + 1;

            return r;
        }

        private void SetProgressStatus(string StatusString)
        {
            progressForm.Status_Text = Language.LanguageContainer.Get_MiveNix_String("ProgressStatus") + " ";
            progressForm.Status_Text += StatusString;
        }

        private void SetProgressParameter(DataItem ParameterDataItem)
        {
            progressForm.Parameter_Text = Language.LanguageContainer.Get_MiveNix_String("ProgressParameter") + " ";
            progressForm.Parameter_Text += (ParameterDataItem != null) ? ParameterDataItem.Name : "";
        }

        /// <summary>
        /// Runs as the worker's progress handler. A posted result with a non-null error message is
        /// added to the dialog's list and swaps Cancel for Close, which also makes Start return
        /// false.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressInfo progress = (ProgressInfo)e.UserState;

            progressForm.Progress_Value = e.ProgressPercentage;

            if (progress != null)
            {
                SetProgressStatus(progress.statusStr);
                SetProgressParameter(progress.DIObj);

                if ((progress.resultObj != null) && (progress.resultObj.ErrorMessage != null))
                {
                    progressForm.ErrorMessage_Add(progress.resultObj.ErrorMessage);
                    progressForm.CancelButton_Enabled = false;
                    progressForm.CloseButton_Enabled = true;
                }
            }
        }

        /// <summary>
        /// Values are applied only for unit-type and full reads that were not cancelled. Whatever
        /// the outcome, the bar is filled and Close is enabled. The dialog closes by itself only
        /// when auto-close was requested and no error was recorded.
        /// </summary>
        private void backgroundWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                switch (action)
                {
                    case eAction.Read_UnitType:
                        completed_UpdateParameters();
                        break;
                    case eAction.Read_All:
                        completed_UpdateParameters();
                        break;
                    case eAction.Write_All:
                        break;
                    case eAction.Read_UnitInfo:
                        break;
                }

                SetProgressStatus(Language.LanguageContainer.Get_MiveNix_String("42"));
                SetProgressParameter(null);
            }

            progressForm.Progress_Value = progressForm.Progress_Size;

            progressForm.CancelButton_Text = Language.LanguageContainer.Get_MiveNix_String("General_Cancel");
            progressForm.CancelButton_Enabled = false;
            progressForm.CloseButton_Enabled = true;

            if (autoCloseOnSuccess && !progressForm.IsErrorPresent())
            {
                progressForm.Close();
            }
        }

        /// <summary>
        /// Applies each collected value to its data item. For Read_UnitType this runs before that
        /// method's own validity and driver checks, since it happens while ShowDialog is still
        /// blocking.
        /// </summary>
        private void completed_UpdateParameters()
        {
            SetProgressStatus(Language.LanguageContainer.Get_MiveNix_String("43"));
            SetProgressParameter(null);

            foreach (UnitInfo ui in unitInfoList)
            {
                ui.DI.SetCurrentValue_FromUpload(ui.value, false);
            }
        }

    }
}
