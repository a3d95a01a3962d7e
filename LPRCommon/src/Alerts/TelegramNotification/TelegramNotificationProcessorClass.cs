/*
 * Turns one vehicle-of-interest detection into Telegram bot messages, and also offers standalone
 * helpers for setup. The constructor keeps the detection, vehicle and config along with the shared
 * task scheduler. Start hands the work to a background thread, which queues a text task and,
 * depending on the config flags, frame and plate image tasks; the scheduler does the actual
 * sending. GetChatID and SendTestMessage call the bot API directly and synchronously, using only
 * the config passed to them. They report failure through an empty id, or through a false return
 * with ErrorMessage set.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.IO;
using LPRCommon.Config;
using LPRCommon.Scheduler;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Scheduler.Tasks.TelegramTask;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;
using LPRCommon.Utility;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.Alerts.TelegramNotification
{
 public class TelegramNotificationProcessorClass : BaseNotificationClass
 {
  protected class Response
  {
   #pragma warning disable 0169
   #pragma warning disable 0649
   public bool ok;
   public string description;
   #pragma warning restore 0649
   #pragma warning restore 0169   
  }

  protected class Chat
  {
   #pragma warning disable 0169
   #pragma warning disable 0649
   public int id;
   public string type;
   public string title;
   public string username;
   public string first_name;
   public string last_name;
   #pragma warning restore 0649
   #pragma warning restore 0169   
  }

  protected TelegramNotificationConfig Config;
  protected TaskSchedulerProcessorClass TaskScheduler;
  /// <summary>
  /// Written only by SendTestMessage when it fails, and it holds every message in the exception
  /// chain.
  /// </summary>
  public string ErrorMessage {get;set;}
    
   public TelegramNotificationProcessorClass(DetectionResult dr,VehicleOfInterest vi,TelegramNotificationConfig conf, TaskSchedulerProcessorClass taskscheduler)
   {
    // Result and VOI are inherited from the base class. The detection, vehicle and config are
    // stored as ObjectCopier.Clone returns them. The scheduler is kept as the caller's instance,
    // so the tasks land in the shared queue.
    Result = ObjectCopier.Clone<DetectionResult>(dr);
    VOI = ObjectCopier.Clone<VehicleOfInterest>(vi);
    Config = ObjectCopier.Clone<TelegramNotificationConfig>(conf);
    TaskScheduler = taskscheduler;
   }

   public void Start()
   {
    // Returns at once and all queuing happens on the named background thread, so a failure there
    // is only logged and never reaches the caller.
    TrackedThread scheduler = new TrackedThread(new ThreadStart(()=>{WorkerProcessAlerts();})){ Name = "Telegram Thread" };
    scheduler.Start();
   }

public string GetChatID(TelegramNotificationConfig conf)
{
    string chatId = "";
    try
    {
        var botClient = new TelegramBotClient(conf.BotAPIKey);
        // Blocks until the updates arrive; a failed call throws from Result and ends in the catch,
        // which leaves the id empty.
        var me = botClient.GetUpdates(0, 0, 0).Result;
        GlobalErrorHandler.LogMessage(LogLevelEnum.Debug, "Telegram GetChatID:" + me.ToString());

        foreach (var item in me)
        {
            // Skips updates whose message has no chat title and compares titles case-insensitively
            // through ToLower; if several updates match, the last one wins. A null
            // GroupChannelName throws here, so the method returns an empty string.
            if (item.Message?.Chat?.Title != null && conf.GroupChannelName.ToLower() == item.Message.Chat.Title.ToLower())
            {
                chatId = item.Message.Chat.Id.ToString();
            }
        }
    }
    catch (Exception ex)
    {
        GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Telegram Error: " + ex.ToString(), ex);
    }
    return chatId;
}

   public bool SendTestMessage(string message, TelegramNotificationConfig conf, Emgu.CV.Image<Emgu.CV.Structure.Bgr, Byte> img)
   {
   bool success = true;
   try
   {
   var botClient = new TelegramBotClient(conf.BotAPIKey);
   // With an image, the message goes out as the HTML caption of a JPEG photo; without one, it is
   // sent as a plain HTML text message.
   if(img !=null)
   {
   JpgConversion jpg = new JpgConversion();
   var imgdat = jpg.ConvertImageToJpg(img, 95);
    TelegramTaskConfigClass ttc = new TelegramTaskConfigClass();
    // Watermarks the quality-95 JPEG bytes with empty text before they are wrapped in a stream for
    // upload.
    var waterimg = ImageProcessing.WatermarkImage(imgdat,"");
        var ms = new MemoryStream(waterimg);
         var fileToSend = InputFile.FromStream(ms);
       var sent =  botClient.SendPhoto(chatId: conf.ChatID, photo: fileToSend,caption: message,ParseMode.Html).Result;
	
	
   }
   else
   {
	var sendmessage = botClient.SendMessage(chatId: conf.ChatID, text: message,ParseMode.Html).Result;
   }
   }
   catch(Exception ex)
   {
    // Result wraps failures in an AggregateException, so the loop appends each inner message on
    // its own line to reach the underlying cause; an outer exception with one inner exception
    // gives two lines.
    ErrorMessage = ex.Message;
    var tmp = ex;
    while(tmp.InnerException!=null)
    {
     tmp = tmp.InnerException;
		  ErrorMessage += System.Environment.NewLine + tmp.Message;
    }
    GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Telegram Error: "+ex.ToString(),ex,ErrorMessage);
    success = false;
   }
   return success;
   }


   private void WorkerProcessAlerts()
   {
    try
    {
     // The filled-in template is used only by the text task; the image tasks carry an empty
     // caption or the plate number.
     String smsmessage = ReplaceFields(Config.Message, true);
     // Every task is due immediately and never repeats (RepeatPeriod 0), and the text task is
     // added before any image task.
     TelegramTaskClass t = new TelegramTaskClass(new TelegramTaskConfigClass{ 
                                                                         BotAPIKey = Config.BotAPIKey, 
                                                                         ChatID = Config.ChatID, 
                                                                         ServerName = Result.DataServerName, 
                                                                         Message = smsmessage,
                                                                         NextExecutionTime = DateTime.Now,
                                                                         RepeatPeriod = 0});
     TaskScheduler.AddTask(t);
 
     if(Config.SendFrameImage && Result.DetectionFrameJPG !=null)
     {
      // Halves both sides with nearest-neighbour sampling, so 1920x1080 becomes 960x540, and the
      // result is then encoded at quality 75.
      Emgu.CV.Image<Emgu.CV.Structure.Bgr, Byte> ROI = Result.DetectionFrame.Resize(0.5, Emgu.CV.CvEnum.INTER.CV_INTER_NN);
 
      TelegramTaskConfigClass imagetelegrammessage = new TelegramTaskConfigClass{   MessageType = TelegramTaskConfigClass.MessageTypeEnum.image,
															BotAPIKey = Config.BotAPIKey, 
                                                           ChatID = Config.ChatID, 
                                                           Message = "",
                                                            ServerName = Result.DataServerName,
                                                            NextExecutionTime = DateTime.Now,
                                                           };
      JpgConversion jpg = new JpgConversion();
      imagetelegrammessage.ImageJPG = jpg.ConvertImageToJpg(ROI, 75);
      imagetelegrammessage.RepeatPeriod = 0;
      t = new TelegramTaskClass(imagetelegrammessage);
      TaskScheduler.AddTask(t);
     }
     // The plate crop goes out with the plate number as its caption.
     if(Config.SendPlateImage && Result.NumberPlateImage !=null)
     {
      t = new TelegramTaskClass(new TelegramTaskConfigClass{ MessageType = TelegramTaskConfigClass.MessageTypeEnum.image,
                                                             BotAPIKey = Config.BotAPIKey, 
                                                             ChatID = Config.ChatID, 
                                                             Message = Result.NumberPlate,
                                                             ServerName = Result.DataServerName,
                                                             ImageJPG = Result.GetNumberPlateJPG(),
                                                             NextExecutionTime = DateTime.Now,
                                                             RepeatPeriod = 0});
      TaskScheduler.AddTask(t);
     }
    }
    catch(Exception ex)
    {
     // An exception stops further queuing, so tasks added before it are still sent while later
     // ones are never queued.
     GlobalErrorHandler.LogMessage(LogLevelEnum.Error,"Telegram Error: "+ex.ToString(),ex);
    }
   }
 }
}
