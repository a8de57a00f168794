-- Tables of the back end: one per model class, a column per mapped property.

CREATE TABLE `OrdermasterModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `orderno` TEXT NULL,
  `goodtype` INT NULL,
  `sellorderno` TEXT NULL,
  `parentorderno` TEXT NULL,
  `sellbyrecid` TEXT NULL,
  `recbysellid` TEXT NULL,
  `odertype` INT NULL,
  `isopen` INT NULL,
  `isstore` INT NULL,
  `islock` INT NULL,
  `lockoperid` INT NULL,
  `watchesbrand` TEXT NULL,
  `watchestype` TEXT NULL,
  `watchesyear` DATETIME NULL,
  `watchescode` TEXT NULL,
  `orderamt` DECIMAL(18,2) NULL,
  `sellamt` DECIMAL(18,2) NULL,
  `fixamt` DECIMAL(18,2) NULL,
  `discountrate` DECIMAL(18,2) NULL,
  `branchid` INT NULL,
  `customersource` INT NULL,
  `annex1` TEXT NULL,
  `annex2` INT NULL,
  `annex3` INT NULL,
  `annex4` INT NULL,
  `annex5` INT NULL,
  `checktype` TEXT NULL,
  `remark` TEXT NULL,
  `shipper` TEXT NULL,
  `sendsheetno` TEXT NULL,
  `tokeroperid` TEXT NULL,
  `discountamt` DECIMAL(18,2) NULL,
  `visitoperid` INT NULL,
  `cooperateoperid` TEXT NULL,
  `detailid` INT NULL,
  `ispartnership` INT NULL,
  `num` DECIMAL(18,2) NULL,
  `material` TEXT NULL,
  `weight` TEXT NULL,
  `color` TEXT NULL,
  `norms` TEXT NULL,
  `source` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `OrderdetailMdoel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `masterid` INT NULL,
  `orderno` TEXT NULL,
  `opertype` INT NULL,
  `checktype` TEXT NULL,
  `operid` INT NULL,
  `remark` TEXT NULL,
  `shipper` TEXT NULL,
  `sendsheetno` TEXT NULL,
  `tokeroperid` TEXT NULL,
  `discountamt` DECIMAL(18,2) NULL,
  `visitoperid` INT NULL,
  `cooperateoperid` TEXT NULL,
  `ispartnership` INT NULL,
  `isappr` INT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `ImgModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `imgurl` TEXT NULL,
  `ingname` TEXT NULL,
  `masterid` INT NULL,
  `imgtype` INT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `PayModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `payname` TEXT NULL,
  `operid` INT NULL,
  `paychannel` TEXT NULL,
  `payamt` DECIMAL(18,2) NULL,
  `paytype` INT NULL,
  `masterid` INT NULL,
  `currencytype` INT NULL,
  `currencyamt` DECIMAL(18,2) NULL,
  `branchid` INT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `UserModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `name` TEXT NULL,
  `email` TEXT NULL,
  `account` TEXT NULL,
  `password` TEXT NULL,
  `image` TEXT NULL,
  `addr` TEXT NULL,
  `tel` TEXT NULL,
  `branchId` INT NULL,
  `roleid` INT NULL,
  `openid` TEXT NULL,
  `bankcard` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `RoleModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `name` TEXT NULL,
  `rolepower` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `BranchModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `name` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `MessageModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `msg_text` TEXT NULL,
  `msg_time` DATETIME NULL,
  `other1` TEXT NULL,
  `other2` TEXT NULL,
  `operid` INT NULL,
  `isread` INT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `SysLogModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `operid` INT NULL,
  `opertype` INT NULL,
  `opertext` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `SystemModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `type` INT NULL,
  `typename` TEXT NULL,
  `typevalue` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `GoodsModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `classid` INT NULL,
  `goodsname` TEXT NULL,
  `goodsprc` DECIMAL(18,2) NULL,
  `goodsqty` INT NULL,
  `goodsunit` TEXT NULL,
  `goodsremark` TEXT NULL,
  `goodsimgurl` TEXT NULL,
  `other1` TEXT NULL,
  `other2` TEXT NULL,
  `other3` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `GoodsDetailModel` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `goodsid` INT NULL,
  `operid` INT NULL,
  `operqty` INT NULL,
  `operamt` DECIMAL(18,2) NULL,
  `opertype` INT NULL,
  `operremark` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `ClassModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `classname` TEXT NULL,
  `classsort` INT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `BonusmasterModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `orderid` INT NULL,
  `orderno` TEXT NULL,
  `watchescode` TEXT NULL,
  `operid` INT NULL,
  `isvalid` INT NULL,
  `profit` DECIMAL(18,2) NULL,
  `sellamt` DECIMAL(18,2) NULL,
  `recamt` DECIMAL(18,2) NULL,
  `otheramt` DECIMAL(18,2) NULL,
  `sumdiscountamt` DECIMAL(18,2) NULL,
  `profitresult` DECIMAL(18,2) NULL,
  `other1` TEXT NULL,
  `other2` TEXT NULL,
  `other3` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE `BonusdetailModel` (
  `id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `bonusid` INT NULL,
  `operid` INT NULL,
  `bonusrole` TEXT NULL,
  `amt` DECIMAL(18,2) NULL,
  `bonusremark` TEXT NULL,
  `isdel` INT DEFAULT 0,
  `createtime` DATETIME DEFAULT CURRENT_TIMESTAMP,
  `updatetime` DATETIME DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

