/*
 * Sends one Telegram message through the bot API when the scheduler runs it, and offers the setup
 * helpers GetChatID (finds the chat whose title is the configured group name among the bot's
 * updates) and SendTestMessage. Failures are logged; ErrorMessage keeps the last one.
 */
using System;
using System.IO;
using LPRCommon.Utility;
using LPRCommon.Utility.ErrorHandler;
using Telegram.Bot;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace LPRCommon.Scheduler.Tasks.TelegramTask
{
    public class TelegramTaskClass : ScheduledTaskClass
    {
        public string ErrorMessage { get; set; }

        public TelegramTaskConfigClass TelegramConfig { get { return (TelegramTaskConfigClass)Config; } }

        public TelegramTaskClass(TelegramTaskConfigClass config) : base(config)
        {
        }

        public override bool Execute()
        {
            TelegramTaskConfigClass conf = TelegramConfig;
            // An image task without image bytes falls through and sends its message as plain text.
            if (conf.MessageType == TelegramTaskConfigClass.MessageTypeEnum.image && conf.ImageJPG != null)
                return Send(conf, conf.Message, ImageProcessing.WatermarkImage(conf.ImageJPG, conf.ServerName));
            return Send(conf, conf.Message, null);
        }

        /// <summary>
        /// Uses the settings passed in, not the task's own, and always sends text.
        /// </summary>
        public bool SendTestMessage(string message, TelegramTaskConfigClass conf)
        {
            return Send(conf, message, null);
        }

        protected bool Send(TelegramTaskConfigClass conf, string message, byte[] jpg)
        {
            try
            {
                // A new bot client is made for every send.
                var botClient = new TelegramBotClient(conf.BotAPIKey);
                if (jpg != null)
                    botClient.SendPhoto(conf.ChatID, InputFile.FromStream(new MemoryStream(jpg), "image.jpg"), message, ParseMode.Html).Wait();
                else
                    botClient.SendMessage(conf.ChatID, message, ParseMode.Html).Wait();
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Appends each inner exception's message on its own line, so ErrorMessage holds
                // the whole chain.
                for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    ErrorMessage += Environment.NewLine + inner.Message;
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Telegram Error: " + ex.Message, ex, ErrorMessage);
                return false;
            }
        }

        public string GetChatID(TelegramTaskConfigClass conf)
        {
            string chatId = "";
            try
            {
                var botClient = new TelegramBotClient(conf.BotAPIKey);
                // Result blocks until the bot's updates have been fetched.
                foreach (Update item in botClient.GetUpdates(0, 0, 0).Result)
                {
                    // Titles are compared without regard to case. The loop goes on after a match,
                    // so the last matching update supplies the ID.
                    if (item.Message?.Chat?.Title != null && conf.GroupChannelName != null && conf.GroupChannelName.ToLower() == item.Message.Chat.Title.ToLower())
                        chatId = item.Message.Chat.Id.ToString();
                }
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Telegram Error: " + ex.Message, ex);
            }
            // Empty when no chat matched or the call failed.
            return chatId;
        }
    }
}
